/*
 * Report row for per-vendor vehicle counts, delays and billed versus unbilled amounts, filled by
 * code since FreightEntities has no set for it.
 */
namespace FreightApp.Models
{
    public class TRANSREP
    {
        public string VENDOR_ID { get; set; }
        public string VENDOR { get; set; }
        public int NO_VEH { get; set; }
        public int DEL_DELAY { get; set; }
        public double BILL_AMOUNT { get; set; }
        public double PERCNT { get; set; }
        public double UNBILL { get; set; }
    }
}
