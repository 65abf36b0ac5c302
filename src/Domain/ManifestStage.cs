/*
 * Domain stage record plus the Stage enumeration, whose values run from Open = 1 to Delivered = 6.
 */
namespace QuabeVan.Domain
{
    public class ManifestStage
    {
        public enum Stage
        {
            Open = 1,
            Closed,
            Verified,
            Broker,
            DutiesConfirmed,
            Delivered
        }

        public int StageId { get; set; }
        public string Name { get; set; }
    }
}
