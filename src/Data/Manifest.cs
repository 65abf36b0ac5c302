/*
 * Entity for a manifest row, with its stage, type and packages as navigation properties.
 */
namespace QuabeVan.Data
{
    using System;
    using System.Collections.Generic;
    
    public class Manifest
    {
        public Manifest()
        {
            // Starting with an empty set means Packages is never null on a new manifest, so
            // packages can be added before it is saved.
            this.Packages = new HashSet<Package>();
        }
    
        public int manifest_id { get; set; }
        public Nullable<System.DateTime> date_created { get; set; }
        public string title { get; set; }
        public string created_by { get; set; }
        public string prepared_by { get; set; }
        public string approved_by { get; set; }
        public Nullable<int> stage_id { get; set; }
        public string awb { get; set; }
        public Nullable<System.DateTime> pak_date { get; set; }
        public Nullable<System.DateTime> ship_date { get; set; }
        public Nullable<decimal> total_weight { get; set; }
        public Nullable<decimal> total_volumtic_wieght { get; set; }
        public Nullable<decimal> total_value { get; set; }
        public Nullable<int> m_type_id { get; set; }
    
        /// <summary>
        /// Virtual navigation properties let Entity Framework substitute lazy-loading proxies.
        /// ManifestAdapter reads ManifestStage to fill StageName.
        /// </summary>
        public virtual ManifestStage ManifestStage { get; set; }
        public virtual ManifestType ManifestType { get; set; }
        public virtual ICollection<Package> Packages { get; set; }
    }
}
