/*
 * Stores and reads packages, converting between Domain.Package and QuabeVan.Data.Package rows
 * through PackageAdapter, with a fresh repository opened per call. Packages are listed per
 * manifest, because GetData throws NotSupportedException. ImportPackageFromRedis turns a string
 * dictionary into a package and either updates or inserts it, keyed by tracking number. Single
 * packages can be fetched by numeric id or by tracking number, and both lookups return null when
 * nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeVan.Adapters;
using QuabeVan.Domain;

namespace QuabeVan.Services
{
    public class PackageService : Torravan.Data.Repository.IDbOperations<Domain.Package>
    {
        PackageAdapter _adapter = new PackageAdapter();
        public void Insert(Domain.Package obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Package>(Data.DataAccess.NodeJsContext))
            {

                db.Insert(_adapter.ConverttoDataObject(obj));

            }
        }

        public void Update(Domain.Package obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Package>(Data.DataAccess.NodeJsContext))
            {
                // Rows are matched on PackageId; when no row matches, nothing is written and no
                // error is raised.
                var item = db.GetById(obj.PackageId);
                if (item != null)
                {
                    _adapter.UpdateToDataObj(obj, ref item);
                    db.Update(item);
                }

            }
        }

        public void Delete(Domain.Package obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Package>(Data.DataAccess.NodeJsContext))
            {
                db.Delete(obj.PackageId);

            }
        }

        public List<Domain.Package> GetData()
        {
            throw new NotSupportedException();
        }

        public List<Package> GetManifestPackages(int mid)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Package>(Data.DataAccess.NodeJsContext))
            {
                var res = new List<Domain.Package>();
                // Returns every package whose manifest_id equals mid, or an empty list when none
                // match.
                var data = db.GetEntities().Where(c => c.manifest_id == mid);

                foreach (var d in data)
                {
                    res.Add(_adapter.ConvertToPresentation(d));

                }
                return res;

            }
        }

        /// <summary>
        /// Returns 0 when a package with the same tracking number already existed and was updated,
        /// or the new package_id after an insert.
        /// </summary>
        public int ImportPackageFromRedis(Dictionary<string, string> package)
        {
            // The dictionary is converted before the repository is opened, so a conversion failure
            // happens before any database work.
            var sPackage = _adapter.ConvertFromHashSet(package);
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Package>(Data.DataAccess.NodeJsContext))
            {
                // The tracking number is the match key. An existing row gets the imported values
                // copied onto it; otherwise a new row is inserted.
                var item = db.GetEntities().FirstOrDefault(p => p.tracking_number == sPackage.TrackingNo);
                if (item != null)
                {
                    _adapter.UpdateToDataObj(sPackage, ref item);
                    db.Update(item);
                    return 0;
                }
                else
                {
                    var p = _adapter.ConverttoDataObject(sPackage);
                    db.Insert(p);
                    return p.package_id;
                }


            }
        }

        public Package GetPackage(int id)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Package>(Data.DataAccess.NodeJsContext))
            {
                var item = db.GetById(id);
                if (item != null)
                {
                    return _adapter.ConvertToPresentation(item);
                }
            }
            return null;
        }

        /// <summary>
        /// FirstOrDefault returns a single row, so if several rows share a tracking number only one
        /// of them comes back.
        /// </summary>
        public Package GetPackage(string trackingNumber)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Package>(Data.DataAccess.NodeJsContext))
            {
                var item = db.GetEntities().FirstOrDefault(p => p.tracking_number == trackingNumber);
                if (item != null)
                {
                    return _adapter.ConvertToPresentation(item);
                }
            }
            return null;
        }
    }
}
