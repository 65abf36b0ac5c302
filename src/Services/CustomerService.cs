/*
 * Maps Owner domain objects to and from Customer data rows, using OwnerAdapter and a repository
 * opened on Data.DataAccess.NodeJsContext. Every method creates its own repository in a using
 * block, so calls share no database state, and each repository is disposed before its method
 * returns. Writes convert the domain object with the adapter before handing it to the repository.
 * Reads convert each row back with ConvertToPresentation. Besides plain create, update and delete,
 * the service offers paging, text search, lookup by id, and an import that skips owners whose
 * skybox is already stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeVan.Adapters;
using QuabeVan.Domain;

namespace QuabeVan.Services
{
    public class CustomerService : Torravan.Data.Repository.IDbOperations<Domain.Owner>
    {
        /// <summary>
        /// One adapter instance serves every method of this service and converts in both
        /// directions.
        /// </summary>
        OwnerAdapter _adapter = new OwnerAdapter();


        public void Insert(Owner obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Customer>(Data.DataAccess.NodeJsContext))
            {

                db.Insert(_adapter.ConverttoDataObject(obj));

            }
        }

        public void Update(Owner obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Customer>(Data.DataAccess.NodeJsContext))
            {
                var item = db.GetById(obj.Id);
                // When no row has obj.Id, the update is skipped and no error is raised, so the
                // caller gets no signal that nothing was written.
                if (item != null)
                {
                    _adapter.UpdateToDataObj(obj, ref item);
                    db.Update(item);
                }


            }
        }

        public void Delete(Owner obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Customer>(Data.DataAccess.NodeJsContext))
            {
                // Only obj.Id is used to pick the row to delete; the other fields of obj are
                // ignored.
                db.Delete(obj.Id);


            }
        }

        public List<Owner> GetData()
        {
            var res = new List<Owner>();
            using (var dbs = new Torravan.Data.Repository.Repository<QuabeVan.Data.Customer>(Data.DataAccess.NodeJsContext))
            {
                var data = dbs.GetEntities();

                // The loop runs inside the using block, so every row is converted before the
                // repository is disposed.
                foreach (var d in data)
                {
                    res.Add(_adapter.ConvertToPresentation(d));

                }
            }
            return res;
        }


        public DataPager<Owner> GetCustomersPaged(int currentPage, int pageSize)
        {
            var pager = new DataPager<Owner>();
            var data = new List<Owner>();
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Customer>(Data.DataAccess.NodeJsContext))
            {
                //Get total record 
                var totalRecord = db.GetEntities().Count();
                // The page count is the record count divided by the page size, rounded up in
                // decimal arithmetic: 23 records at pageSize 10 gives 2.3, which becomes 3. A
                // pageSize of zero makes the decimal division throw DivideByZeroException.
                var totalPages = Math.Ceiling(Convert.ToDecimal(totalRecord) / Convert.ToDecimal(pageSize));
                pager.TotalPages = Convert.ToInt32(totalPages);

                pager.PageSize = pageSize;
                pager.CurrentPage = currentPage;
                // Pages count from 1: currentPage 3 with pageSize 10 skips 20 records, so the page
                // holds records 21 to 30.
                int skip = (currentPage - 1) * pageSize;

                // Ordering by skybox fixes the sequence that Skip and Take cut pages from.
                var customers = db.GetEntities().OrderBy(a => a.skybox).Skip(skip).Take(pageSize);

                pager.Records = new List<Owner>();
                foreach (var customer in customers)
                {

                    pager.Records.Add(_adapter.ConvertToPresentation(customer));

                }
            }
            return pager;
        }

        public List<Owner> FindCustomers(string searchTxt)
        {
            var data = new List<Owner>();
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Customer>(Data.DataAccess.NodeJsContext))
            {
                // A customer matches when searchTxt occurs in its name, in its email or in the
                // text form of its skybox. For example, searchTxt "12" matches skybox 3120.
                var customers = db.GetEntities().Where(c => c.name.Contains(searchTxt) ||
                                          c.email.Contains(searchTxt) ||
                                          c.skybox.ToString().Contains(searchTxt));

                foreach (var customer in customers)
                {

                    data.Add(_adapter.ConvertToPresentation(customer));

                }
            }

            return data;
        }

        public void ImportCustomer(Owner cowner)
        {
            try
            {
                using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Customer>(Data.DataAccess.NodeJsContext))
                {
                    // An existing row with the same skybox blocks the insert and is left
                    // unchanged, so importing the same owner twice stores only one row.
                    var item = db.GetEntities().FirstOrDefault(c => c.skybox == cowner.SkyBox); 
                    if (item == null)
                    {
                        db.Insert(_adapter.ConverttoDataObject(cowner));

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the console and rethrown, so the caller answers the error.
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        public Owner GetCustomer(int customerId)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Customer>(Data.DataAccess.NodeJsContext))
            {
                // When no row has customerId, the using block ends and the method falls through to
                // return null.
                var item = db.GetById(customerId);
                if (item != null)
                {
                    return _adapter.ConvertToPresentation(item);
                }
            }
            return null;
        }
    }
}
