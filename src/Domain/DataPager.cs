/*
 * Holds one page of records of any type, with its page number, page size and total page count.
 */
using System.Collections.Generic;

namespace QuabeVan.Domain
{
    public class DataPager <T> 
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
     

        public List<T> Records { get; set; }

        public int TotalPages { get; set; }
    }
}
