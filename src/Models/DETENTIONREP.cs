/*
 * Report row of detention per billing document. It holds customer, location, and reporting,
 * releasing and bill dates as text, with the detention amount and its note.
 */
namespace FreightApp.Models
{
    public partial class DETENTIONREP
    {
        public string CUSTOMER { get; set; }
        public string CUSTOMERCODE { get; set; }
        public string LOCATION { get; set; }
        public string BILL_DOC { get; set; }
        public string REPORTING_DT { get; set; }
        public string RELEASING_DT { get; set; }
        public string BILL_DT { get; set; }
        /// <summary>
        /// DETENTION is the only numeric field and is non-nullable.
        /// </summary>
        public double DETENTION { get; set; }
        public string DETENTION_Note { get; set; }
        public string LR_NO { get; set; }
        public string REF_NO { get; set; }
        public string BILL_NO { get; set; }
    }
}
