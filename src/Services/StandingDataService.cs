/*
 * Declares StandingDataService, a class with no members.
 */
using QuabeVan.Adapters;
using QuabeVan.Domain;

namespace QuabeVan.Services
{
    public class StandingDataService
    {
       

       

    }
}
