/*
 * Report row with the same columns as DIESELCOSTREP, plus FRT_TOTAL and the billed and box
 * quantities.
 */
namespace FreightApp.Models
{
    public partial class DIESELCOSTFRTREP
    {
        public string VENDOR_ID { get; set; }
        public string VENDOR { get; set; }
        public string STP_CODE { get; set; }
        public string STP_NAME { get; set; }
        public string STP_LCN { get; set; }
        public string BILL_DOC { get; set; }
        public string BILL_DT { get; set; }
        public string LR_NO { get; set; }
        public string VEH_NAME { get; set; }
        public int DIST_KM { get; set; }
        public double CNTR_AMT { get; set; }
        /// <summary>
        /// FUEL_AVG is float, COST_DIE is double, and COST_PER and FRT_TOTAL are decimal. Mixing
        /// double and decimal in C# arithmetic needs an explicit cast.
        /// </summary>
        public float FUEL_AVG { get; set; }
        public double COST_DIE { get; set; }
        public decimal COST_PER { get; set; }
        public decimal FRT_TOTAL { get; set; }
        public long BILL_QTY_T { get; set; }
        public int NO_BOX_QTY_T { get; set; }
    }
}
