/*
 * Report row per customer holding a vehicle count and delivery delay and detention figures with
 * their percentages, all non-nullable.
 */
namespace FreightApp.Models
{
    public partial class CUSREP
    {
        public string CUST_NAME { get; set; }
        public string CUST_CODE { get; set; }
        public int NO_VEH { get; set; }
        public double DEL_DELAY { get; set; }
        public double PERCNT { get; set; }
        public double DETNNOVEH { get; set; }
        public double DETPERC { get; set; }
    }
}
