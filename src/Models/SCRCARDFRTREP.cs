/*
 * Report row summarising billing quantities, freight and status per customer; FreightEntities has
 * no set for it, so it is filled by code rather than loaded as a table.
 */
namespace FreightApp.Models
{
    public class SCRCARDFRTREP
    {
        public string BILL_DOC { get; set; }
        public string BILL_DT { get; set; }
        public string MAT_NO { get; set; }
        public string HIE_NO { get; set; }
        public string INCOTERMS { get; set; }
        /// <summary>
        /// Unlike their nullable counterparts in SALES and TRANSINVOICE, these totals cannot hold
        /// null, so filling them requires a default such as zero.
        /// </summary>
        public long BILL_QTY_T { get; set; }
        public int NO_BOX_QTY_T { get; set; }
        public string REFERENCE { get; set; }
        public string LR_NO { get; set; }
        public string STATUS { get; set; }
        public double FREIGHT { get; set; }
        public double FREIGHT_T { get; set; }
        public string CUSTNAME { get; set; }
        public string CUSTCODE { get; set; }
    }
}
