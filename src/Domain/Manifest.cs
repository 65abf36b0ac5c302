/*
 * Domain view of a manifest, carrying the stage name resolved by ManifestAdapter alongside the raw
 * stage id.
 */
using System;

namespace QuabeVan.Domain
{
    public class Manifest
    {
        public int ManifestId { get; set; }
        public string Title { get; set; }
        public string ApprovedBy { get; set; }
        public string Awb { get; set; }
        public string CreatedBy { get; set; }
        public int? ManifestTypeId { get; set; }
        public DateTime? DateCreated { get; set; }

        /// <summary>
        /// Returns the creation date as a long date in the current culture, or an empty string when
        /// no date is set, so bindings never see null.
        /// </summary>
        public string DateCreatedDisplay
        {
            get
            {
                if(DateCreated.HasValue)
                    return DateCreated.Value.ToLongDateString();

                return "";
            }
        }

        public DateTime? PackDate { get; set; }
        public string PreparedBy { get; set; }
        public DateTime? ShipDate { get; set; }
        public decimal? TotalValue { get; set; }
        public decimal? TotalVolumetricWeight { get; set; }
        public decimal? TotalWeight { get; set; }
        public int? StageId { get; set; }
        public string StageName { get; set; }
    }
}
