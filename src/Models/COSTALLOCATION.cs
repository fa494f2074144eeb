/*
 * Entity row of cost data for one LR_NO. It holds bill, reporting and unloading dates, status,
 * vendor, and nullable freight, penalty, other charge, detention and FREIGHT_T amounts with their
 * notes. The virtual sales collection lets Entity Framework load the related SALES rows.
 */
namespace FreightApp.Models
{
    using System;
    using System.Data.Entity;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;
    
    public partial class COSTALLOCATION
    {
        public long ID { get; set; }
        public string LR_NO { get; set; }
        public Nullable<System.DateTime> BILL_DT { get; set; }
        public Nullable<System.DateTime> REP_DT { get; set; }
        public Nullable<System.DateTime> UNL_DT { get; set; }
        public string STATUS { get; set; }
        public string UPDATED_BY { get; set; }
        /// <summary>
        /// UPDATED_DT is a string while the other dates are nullable DateTime, so it can only be
        /// compared as a date after parsing.
        /// </summary>
        public string UPDATED_DT { get; set; }
        public string NOTE { get; set; }
        public Nullable<long> SALES_ID { get; set; }
        public string VENDOR { get; set; }
        /// <summary>
        /// All amounts here are nullable doubles, so a charge that was never entered is null rather
        /// than 0.
        /// </summary>
        public Nullable<double> FREIGHT { get; set; }
        public Nullable<double> PENALTY { get; set; }
        public Nullable<double> OTHCHRGS { get; set; }
        public Nullable<double> DETENTION { get; set; }
        public Nullable<double> FREIGHT_T { get; set; }
        public string PENALTY_NOTE { get; set; }
        public string FPECODE { get; set; }
        public Nullable<int> BOX_QTY_T { get; set; }
        public Nullable<long> BILL_QTY_T { get; set; }
        public string DETN_NOTE { get; set; }
    
        /// <summary>
        /// No constructor initialises this collection, so it is null until Entity Framework loads
        /// it or code assigns it.
        /// </summary>
        public virtual ICollection<SALES> sales { get; set; }
    }
}
