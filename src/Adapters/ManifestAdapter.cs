/*
 * Converts manifest rows between the data entity and the domain model in three directions: row to
 * domain object, domain edits onto an existing row, and domain object to a fresh row for
 * insertion. The three paths copy different sets of fields. Identity and authorship fields are
 * written only when a row is created, never by the update path.
 */
using Prodigysoft.Data.Adapters;
using System;
using DM = QuabeVan.Domain;
using DAC = QuabeVan.Data;

namespace QuabeVan.Adapters
{
    public class ManifestAdapter : IDataAdapter<DAC.Manifest, DM.Manifest>
    {
        /// <summary>
        /// Copies every column across. StageName is filled only when the related stage entity is
        /// present on the row; otherwise it stays null.
        /// </summary>
        public DM.Manifest ConvertToPresentation(DAC.Manifest dataObj)
        {
            DM.Manifest domainObj = new DM.Manifest();

            domainObj.ManifestId = dataObj.manifest_id;
            domainObj.Title = dataObj.title;
            domainObj.ApprovedBy = dataObj.approved_by;
            domainObj.Awb = dataObj.awb;
            domainObj.CreatedBy = dataObj.created_by;
            domainObj.StageId = dataObj.stage_id;

            if (dataObj.ManifestStage != null)
            {
                System.Console.WriteLine(dataObj.ManifestStage.stage_name);
                domainObj.StageName = dataObj.ManifestStage.stage_name;
            }
            else
                System.Console.WriteLine("NO STAGE REF");

            domainObj.ManifestTypeId = dataObj.m_type_id;
            domainObj.DateCreated = dataObj.date_created;
            domainObj.PackDate = dataObj.pak_date;
            domainObj.PreparedBy = dataObj.prepared_by;
            domainObj.ShipDate = dataObj.ship_date;
            domainObj.TotalValue = dataObj.total_value;
            domainObj.TotalVolumetricWeight = dataObj.total_volumtic_wieght;
            domainObj.TotalWeight = dataObj.total_weight;

            return domainObj;
        }

        /// <summary>
        /// Overwrites only the editable columns. manifest_id, title, created_by and date_created on
        /// the existing row keep their values.
        /// </summary>
        public void UpdateToDataObj(DM.Manifest presentationObject, ref DAC.Manifest dataObj)
        {
            dataObj.total_value = presentationObject.TotalValue;
            dataObj.total_weight = presentationObject.TotalWeight;
            dataObj.m_type_id = presentationObject.ManifestTypeId;
            dataObj.stage_id = presentationObject.StageId;
            dataObj.total_volumtic_wieght = presentationObject.TotalVolumetricWeight;
            dataObj.ship_date = presentationObject.ShipDate;
            dataObj.awb = presentationObject.Awb;
            dataObj.prepared_by = presentationObject.PreparedBy;
            dataObj.approved_by = presentationObject.ApprovedBy;
            dataObj.pak_date = presentationObject.PackDate;
        }

        /// <summary>
        /// Builds a new row whose stage is always Open (1), whatever the domain StageId says. Its
        /// totals start at 0 and its creation time is the local clock. prepared_by, approved_by,
        /// pak_date and ship_date stay null, and manifest_id is left at 0.
        /// </summary>
        public DAC.Manifest ConverttoDataObject(DM.Manifest presentationObject)
        {
            DAC.Manifest dataObj = new DAC.Manifest();
            dataObj.title = presentationObject.Title;
            dataObj.date_created = DateTime.Now;
            dataObj.created_by = presentationObject.CreatedBy;
            dataObj.stage_id = (int)DM.ManifestStage.Stage.Open;
            dataObj.m_type_id = presentationObject.ManifestTypeId;
            dataObj.awb = presentationObject.Awb;
            dataObj.total_volumtic_wieght = default(decimal);
            dataObj.total_value = default(decimal);
            dataObj.total_weight = default(decimal);

            return dataObj;
        }
    }
}
