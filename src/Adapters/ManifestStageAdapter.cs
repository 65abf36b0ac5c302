/*
 * Maps manifest stage rows to the domain stage type in one direction only. Writing a stage back or
 * creating one throws NotSupportedException, so stages are read-only through this adapter.
 */
using Prodigysoft.Data.Adapters;
using System;
using DM = QuabeVan.Domain;
using DAC = QuabeVan.Data;

namespace QuabeVan.Adapters
{
    public class ManifestStageAdapter : IDataAdapter<DAC.ManifestStage, DM.ManifestStage>
    {
        /// <summary>
        /// StageId takes manifest_stage_id and Name takes stage_name; nothing else is copied.
        /// </summary>
        public DM.ManifestStage ConvertToPresentation(DAC.ManifestStage dataObj)
        {
            DM.ManifestStage ManifestStageObj = new DM.ManifestStage();

            ManifestStageObj.StageId = dataObj.manifest_stage_id;
            ManifestStageObj.Name = dataObj.stage_name;

            return ManifestStageObj;
        }

        public void UpdateToDataObj(DM.ManifestStage presentationObject, ref DAC.ManifestStage dataObj)
        {
            throw new NotSupportedException();
        }

        public DAC.ManifestStage ConverttoDataObject(DM.ManifestStage presentationObject)
        {
            throw new NotSupportedException();
        }
    }
}
