/*
 * Entity row for a transport invoice, keyed by a long ID, holding dates, charges, counts, notes
 * and an updater stamp. All money and count fields are nullable, so a missing charge is distinct
 * from a zero one.
 */
namespace FreightApp.Models
{
    using System;
    
    public class TRANSINVOICE
    {
        public long ID { get; set; }
        public string LR_NO { get; set; }
        public Nullable<System.DateTime> BILL_DT { get; set; }
        public Nullable<System.DateTime> REP_DT { get; set; }
        public Nullable<System.DateTime> UNL_DT { get; set; }
        public string STATUS { get; set; }
        public string UPDATED_BY { get; set; }
        /// <summary>
        /// Unlike BILL_DT, REP_DT and UNL_DT, which are DateTime, this stamp is plain text, so it
        /// cannot be compared as a date directly.
        /// </summary>
        public string UPDATED_DT { get; set; }
        public string NOTE { get; set; }
        /// <summary>
        /// Matches the long type of SALES.ID, but there is no navigation property, so the related
        /// sales row must be looked up explicitly.
        /// </summary>
        public Nullable<long> SALES_ID { get; set; }
        public string VENDOR { get; set; }
        public Nullable<double> FREIGHT { get; set; }
        /// <summary>
        /// With lifted operators, a total such as FREIGHT + PENALTY is null if either part is null,
        /// so default each to zero before summing.
        /// </summary>
        public Nullable<double> PENALTY { get; set; }
        public Nullable<double> OTHCHRGS { get; set; }
        public Nullable<double> DETENTION { get; set; }
        public Nullable<double> FREIGHT_T { get; set; }
        public string PENALTY_NOTE { get; set; }
        public string FPECODE { get; set; }
        public Nullable<int> BOX_QTY_T { get; set; }
        public Nullable<long> BILL_QTY_T { get; set; }
        public string DETN_NOTE { get; set; }
        public Nullable<int> DTN_DAYS { get; set; }
        public Nullable<int> PEN_DAYS { get; set; }
        public Nullable<double> EMP_LS { get; set; }
        public string EMP_LS_RSN { get; set; }
        public Nullable<int> LOADABILITY { get; set; }
        public Nullable<double> CNTR_AMT { get; set; }
        public Nullable<int> DIST_KM { get; set; }
        public string BILL_NO { get; set; }
        public string TRANS_NAME { get; set; }
    }
}
