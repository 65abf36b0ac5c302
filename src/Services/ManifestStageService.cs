/*
 * Exposes manifest stages as a read-only list. GetData converts every ManifestStage row with
 * ManifestStageAdapter, while Insert, Update and Delete each throw NotSupportedException. The
 * repository is opened per call and disposed once the list has been built.
 */
using System;
using System.Collections.Generic;
using QuabeVan.Adapters;
using QuabeVan.Domain;

namespace QuabeVan.Services
{
    public class ManifestStageService : Torravan.Data.Repository.IDbOperations<Domain.ManifestStage>
    {
        ManifestStageAdapter _adapter = new ManifestStageAdapter();
        public void Insert(ManifestStage obj)
        {
            throw new NotSupportedException();
        }

        public void Update(ManifestStage obj)
        {
            throw new NotSupportedException();
        }

        public void Delete(ManifestStage obj)
        {
            throw new NotSupportedException();
        }

        public List<ManifestStage> GetData()
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.ManifestStage>(Data.DataAccess.NodeJsContext))
            {
                var res = new List<Domain.ManifestStage>();
                var data = db.GetEntities();

                // The list is returned from inside the using block after the loop finishes, so all
                // rows are read before the repository is disposed.
                foreach (var d in data)
                {
                    res.Add(_adapter.ConvertToPresentation(d));

                }
                return res;
            }

        }
    }
}
