/*
 * Entity row for one billing line, carrying party, material, transport and freight details keyed
 * by a long ID. Nearly every field is text or a nullable number, so any value can be absent and
 * readers must check before using it. TRANSINVOICE.SALES_ID holds values of this same ID type.
 */
namespace FreightApp.Models
{
    using System;
    
    public class SALES
    {
        public long ID { get; set; }
        public string BILLING_DOC { get; set; }
        /// <summary>
        /// Held as text rather than a date, so sorting or range filters compare strings, not
        /// calendar order.
        /// </summary>
        public string BILL_DT { get; set; }
        public string REF_NO { get; set; }
        public string SHIP_TO_PARTY { get; set; }
        public string NAME_SHIP_PARTY { get; set; }
        public string SOLD_TO_PARTY { get; set; }
        public string LCN_SHIP_PARTY { get; set; }
        public string NAME_SOLD_PARTY { get; set; }
        public string LCN_SOLD_PARTY { get; set; }
        public string MAT_NO { get; set; }
        public string MAT_DESC { get; set; }
        public string HIE_NO { get; set; }
        public string HIE_DESC { get; set; }
        /// <summary>
        /// A null quantity is not zero; lifted arithmetic such as BILL_QTY + 1 yields null unless
        /// the value is defaulted first.
        /// </summary>
        public Nullable<long> BILL_QTY { get; set; }
        public Nullable<int> BOX_QTY { get; set; }
        public Nullable<double> FRT_AFT_ST { get; set; }
        public string CITY { get; set; }
        public string COUNTRY_KEY { get; set; }
        public string INCOTERMS { get; set; }
        public string VENDOR { get; set; }
        public string TRANS_NAME { get; set; }
        public string LR_NO { get; set; }
        public string MNS_TRANSTY { get; set; }
        public string STATE_NM_SHIP { get; set; }
        public string STATE_NM_SOLD { get; set; }
        public string GST_NO_SOLD { get; set; }
        public string GST_NO_SHIP { get; set; }
        public Nullable<double> FREIGHT { get; set; }
        public string REF_DOC { get; set; }
        public string VEH_NAME { get; set; }
        public string VEH_NO { get; set; }
        public string STATUS { get; set; }
        public Nullable<double> FREIGHT_T { get; set; }
        public Nullable<double> DEN_PER { get; set; }
    }
}
