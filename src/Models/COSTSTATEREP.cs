/*
 * Report row for a cost statement, one per billing document, carrying vendor, ship-to, quantities,
 * charges and vehicle fields as non-nullable values.
 */
namespace FreightApp.Models
{
    public partial class COSTSTATEREP
    {
        public string VENDOR { get; set; }
        public string BILL_DOC { get; set; }
        /// <summary>
        /// BILL_DT is text here, unlike the DateTime dates in COSTALLOCATION, so it sorts and
        /// compares as a string.
        /// </summary>
        public string BILL_DT { get; set; }
        public string STP_CODE { get; set; }
        public string STP_NAME { get; set; }
        public string STP_LCN { get; set; }
        public long BILL_QTY_T { get; set; }
        public int NO_BOX_QTY_T { get; set; }
        public string REFERENCE { get; set; }
        public string LR_NO { get; set; }
        /// <summary>
        /// Amounts are non-nullable doubles, so a nullable COSTALLOCATION value must be converted,
        /// for example to 0, before it is assigned.
        /// </summary>
        public double FREIGHT { get; set; }
        public double DETENTION { get; set; }
        public double PENALTY { get; set; }
        public double OTHERCOSTS { get; set; }
        public double FREIGHT_T { get; set; }
        public double UNBILLED { get; set; }
        public string DNOTE { get; set; }
        public string VEH_TYPE { get; set; }
        public string VEH_NO { get; set; }
        public int BOX_QTY { get; set; }
        public string BILL_NO { get; set; }
        public int PEN_DAYS { get; set; }
    }
}
