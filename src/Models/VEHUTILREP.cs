/*
 * Report row comparing a vehicle's loadability with what was actually loaded on one billing
 * document, with the reason for any empty load.
 */
namespace FreightApp.Models
{
    public class VEHUTILREP
    {
        public long ID { get; set; }
        public string VENDOR_ID { get; set; }
        public string VENDOR { get; set; }
        public string STP_CODE { get; set; }
        public string STP_NAME { get; set; }
        public string STP_LCN { get; set; }
        public string BILL_DOC { get; set; }
        public string BILL_DT { get; set; }
        public string REFERENCE { get; set; }
        public string LR_NO { get; set; }
        /// <summary>
        /// Non-nullable here, unlike TRANSINVOICE.LOADABILITY, so a null source needs a default.
        /// </summary>
        public int LOADABILITY { get; set; }
        public int ACT_LOADED { get; set; }
        public double EMP_LS { get; set; }
        public string EMP_LS_RSN { get; set; }
    }
}
