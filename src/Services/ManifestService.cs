/*
 * Creates, reads, updates and deletes manifests, converting between Domain.Manifest and
 * QuabeVan.Data.Manifest rows through ManifestAdapter. Each method opens and disposes its own
 * repository on Data.DataAccess.NodeJsContext. CreateManifest first counts manifests of the
 * requested type that are still at the Open stage. If there are none, it builds a new manifest and
 * stores it through InsertReturnId. The read methods eager-load related stage data, and for type
 * and id lookups also type data, with Include, and list results by descending manifest id.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using QuabeVan.Adapters;
using QuabeVan.Domain;

namespace QuabeVan.Services
{
    public class ManifestService : Torravan.Data.Repository.IDbOperations<Domain.Manifest>
    {
        /// <summary>
        /// CreateManifest returns PreviousManifestOpen in place of a new id when a manifest of the
        /// same type is still open.
        /// </summary>
        public enum CreateErrorMessages
        {

            PreviousManifestOpen = -1,
            IncompleteManifest = -2
        }
        ManifestAdapter _adapter = new ManifestAdapter();


        /// <summary>
        /// Returns the new manifest id, or -1 (PreviousManifestOpen) when a manifest of this type
        /// is at the Open stage. For example, with one Open manifest of type 2, a call for type 2
        /// returns -1, while a call for type 3 still creates a manifest. Manifests between Open and
        /// Delivered are counted and logged but do not block creation.
        /// </summary>
        public int CreateManifest(string username, int manifestType)
        {
            int result;
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {

                //check for open manifest type first
                int openManifest = db.GetEntities().Count(m => m.stage_id == (int)ManifestStage.Stage.Open && m.m_type_id == manifestType);
                // Counts manifests of this type whose stage_id lies strictly between the numeric
                // values of the Open and Delivered stages.
                int incompleteManifest = db.GetEntities().Count(m => m.stage_id < (int)ManifestStage.Stage.Delivered && m.stage_id > (int)ManifestStage.Stage.Open && m.m_type_id == manifestType);
                Console.WriteLine(string.Format("open Manifest {0} and incomplete manfest is {1}", openManifest, incompleteManifest));
                if (openManifest > 0)
                {
                    result = (int)CreateErrorMessages.PreviousManifestOpen;
                }
                else
                {
                    // Only the creator, the type and the local creation time are set here; every
                    // other field keeps its default when it is passed to the adapter.
                    Domain.Manifest obj = new Domain.Manifest();
                    obj.CreatedBy = username;
                    obj.ManifestTypeId = manifestType;
                    obj.DateCreated = DateTime.Now;
                    // InsertReturnId opens its own repository, so the insert runs on a second
                    // repository while this one is still open.
                    result = InsertReturnId(obj);

                }
            }
            return result;

        }

        public void Insert(Domain.Manifest obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {

                db.Insert(_adapter.ConverttoDataObject(obj));

            }
        }
        public int InsertReturnId(Domain.Manifest obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {
                var manifest = _adapter.ConverttoDataObject(obj);
                
                db.Insert(manifest);
                // The id is read from the converted row after Insert, not from obj, so
                // obj.ManifestId is left unchanged.
                return manifest.manifest_id;

            }
        }

        public void Update(Domain.Manifest obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {
                // Rows are matched on ManifestId; when none exists, the update is skipped without
                // an error.
                var item = db.GetById(obj.ManifestId);
                if (item != null)
                {
                    _adapter.UpdateToDataObj(obj, ref item);
                    db.Update(item);
                }

            }
        }

        public void Delete(Domain.Manifest obj)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {
                db.Delete(obj.ManifestId);

            }
        }
        /// <summary>
        /// Does the same as the overload above but takes the id directly, so callers do not need a
        /// Domain.Manifest.
        /// </summary>
        public void Delete(int objId)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {
                db.Delete(objId);

            }
        }

        public List<Domain.Manifest> GetData()
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {
                var res = new List<Domain.Manifest>();
                // Include loads each manifest's stage in the same query so the adapter can read
                // it. Results come with the highest manifest_id first.
                var data = db.GetEntities().Include(i=>i.ManifestStage).OrderByDescending(o=>o.manifest_id);

                foreach (var d in data)
                {
                    res.Add(_adapter.ConvertToPresentation(d));

                }
                return res;
            }

        }

        public List<Manifest> GetManifestByStage(int stageId)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {
                var res = new List<Domain.Manifest>();
                // The filter compares the raw stage_id, so stageId must hold the numeric stage
                // value as it is stored in the row.
                var data = db.GetEntities().Include(i => i.ManifestStage).Where(s=>s.stage_id==stageId).OrderByDescending(o => o.manifest_id);

                foreach (var d in data)
                {
                    res.Add(_adapter.ConvertToPresentation(d));

                }
                return res;
            }
        }
        public List<Manifest> GetManifestByType(int typeId)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {
                var res = new List<Domain.Manifest>();
                // Unlike GetData and GetManifestByStage, this query also includes ManifestType.
                var data = db.GetEntities().Include(i => i.ManifestType).Include(i => i.ManifestStage).Where(s => s.m_type_id == typeId).OrderByDescending(o => o.manifest_id);

                foreach (var d in data)
                {
                    res.Add(_adapter.ConvertToPresentation(d));

                }
                return res;
            }
        }

        public Domain.Manifest GetManifestById(int manifestId)
        {
            using (var db = new Torravan.Data.Repository.Repository<QuabeVan.Data.Manifest>(Data.DataAccess.NodeJsContext))
            {

                // Both stage and type are loaded with the row; an unknown manifestId yields null.
                var item = db.GetEntities().Include(m => m.ManifestStage).Include(m => m.ManifestType).FirstOrDefault(m => m.manifest_id == manifestId);
                if (item != null)
                {
                    return _adapter.ConvertToPresentation(item);
                }

                return null;

            }
        }
    }
}
