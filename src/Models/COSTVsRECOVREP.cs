/*
 * Report row comparing freight paid with freight recovered per billing document, with separate
 * short and excess recovery amounts.
 */
namespace FreightApp.Models
{
    public partial class COSTVsRECOVREP
    {
        public string STP_CODE { get; set; }
        public string STP_NAME { get; set; }
        public string STP_LCN { get; set; }
        public string BILL_DOC { get; set; }
        public string BILL_DT { get; set; }
        public string REF { get; set; }
        public double FRT_PAID { get; set; }
        public double FRT_RECOV { get; set; }
        /// <summary>
        /// SHORT_RECOV and EXCESS_RECOV are stored fields, not derived here from FRT_PAID and
        /// FRT_RECOV.
        /// </summary>
        public double SHORT_RECOV { get; set; }
        public double EXCESS_RECOV { get; set; }
    }
}
