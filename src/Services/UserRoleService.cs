/*
 * Provides user roles read-only. GetData reads every Role row and converts it to Domain.UserRole
 * with UserRoleAdapter, while Insert, Update and Delete each throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using QuabeVan.Adapters;
using QuabeVan.Domain;

namespace QuabeVan.Services
{
    public class UserRoleService : Torravan.Data.Repository.IDbOperations<Domain.UserRole>
    {
        UserRoleAdapter _adapter = new UserRoleAdapter();

        public void Insert(Domain.UserRole obj)
        {
            throw new NotSupportedException();
        }

        public void Update(Domain.UserRole obj)
        {
            throw new NotSupportedException();
        }

        public void Delete(Domain.UserRole obj)
        {
            throw new NotSupportedException();
        }

        public List<Domain.UserRole> GetData()
        {
            var res = new List<Domain.UserRole>();
            // The repository works on Data.Role rows, which the adapter maps to Domain.UserRole.
            // The repository is disposed before the list is returned.
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Role>(Data.DataAccess.NodeJsContext))
            {
                var data = db.GetEntities();

                foreach (var d in data)
                {
                    res.Add(_adapter.ConvertToPresentation(d));

                }
            }
            return res;
        }
    }
}
