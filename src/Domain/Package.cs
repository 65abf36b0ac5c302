/*
 * Domain view of a package, with its fees as nullable decimals. PackageAdapter fills every
 * property except DutyPercent, Customer and TotalCost, which no adapter sets.
 */
namespace QuabeVan.Domain
{
    public class Package
    {
        public int PackageId { get; set; }
        public int? ContainerNo { get; set; }
        /// <summary>
        /// Set to "bag" or "skid" by ConvertFromHashSet; otherwise copied from container_type.
        /// </summary>
        public string ContainerType { get; set; }
        public string Customer { get; set; }
        public int? Skybox { get; set; }
        public string Description { get; set; }
        public string Shipper { get; set; }
        public string TrackingNo { get; set; }
        public decimal? DutyPercent { get; set; }
        public decimal? Value { get; set; }
        public int? Pieces { get; set; }
        public decimal? Weight { get; set; }
        public int? ManifestId { get; set; }
        /// <summary>
        /// Read from the ttvalue key or the value_ttd column.
        /// </summary>
        public decimal? ValueTtd { get; set; }
        public decimal? Duty { get; set; }
        public decimal? Vat { get; set; }
        /// <summary>
        /// Stored in the shipping_fee column.
        /// </summary>
        public decimal? ShippingValue { get; set; }
        public decimal? Opt { get; set; }
        public decimal? FuelFee { get; set; }
        public decimal? BrokerageFee { get; set; }
        public decimal? Freight { get; set; }
        public decimal? Insurance { get; set; }
        public decimal? TotalCost { get; set; }
    }
}
