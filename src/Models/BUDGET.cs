/*
 * Entity row of monthly figures for one HIE_M_ID and YEAR. It holds one nullable double per month
 * from JAN to DEC, a matching nullable quantity per month in the _QTY columns, and freight, pack,
 * lock and last-update fields. The nullable HIE_M_ID links to its HIE_M row through the virtual
 * HIE_M property.
 */
namespace FreightApp.Models
{
    using System;
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;
    
    public partial class BUDGET
    {
        public long ID { get; set; }
        public Nullable<long> HIE_M_ID { get; set; }
        /// <summary>
        /// YEAR is a string, so comparing and sorting it is textual rather than numeric.
        /// </summary>
        public string YEAR { get; set; }
        /// <summary>
        /// Month values are nullable, so a month with no figure is null rather than 0.
        /// </summary>
        public Nullable<double> JAN { get; set; }
        public Nullable<double> FEB { get; set; }
        public Nullable<double> MAR { get; set; }
        public Nullable<double> APR { get; set; }
        public Nullable<double> MAY { get; set; }
        public Nullable<double> JUN { get; set; }
        public Nullable<double> JUL { get; set; }
        public Nullable<double> AUG { get; set; }
        public Nullable<double> SEP { get; set; }
        public Nullable<double> OCT { get; set; }
        public Nullable<double> NOV { get; set; }
        public Nullable<double> DEC { get; set; }
        public string INCOT { get; set; }
        public Nullable<int> PACK_SIZE { get; set; }
        public Nullable<int> CONS_SIZE { get; set; }
        /// <summary>
        /// FRT_PER_C, HIKE and FRT_PER_C_T are each stored independently and nullable; nothing in
        /// this class derives one from another.
        /// </summary>
        public Nullable<double> FRT_PER_C { get; set; }
        public Nullable<double> HIKE { get; set; }
        public Nullable<double> FRT_PER_C_T { get; set; }
        public string LOCK { get; set; }
        public Nullable<System.DateTime> LAST_UPD_DT { get; set; }
        public string LAST_UPD_BY { get; set; }
        /// <summary>
        /// The _QTY columns mirror JAN to DEC one for one, also as nullable doubles.
        /// </summary>
        public Nullable<double> JAN_QTY { get; set; }
        public Nullable<double> FEB_QTY { get; set; }
        public Nullable<double> MAR_QTY { get; set; }
        public Nullable<double> APR_QTY { get; set; }
        public Nullable<double> MAY_QTY { get; set; }
        public Nullable<double> JUN_QTY { get; set; }
        public Nullable<double> JUL_QTY { get; set; }
        public Nullable<double> AUG_QTY { get; set; }
        public Nullable<double> SEP_QTY { get; set; }
        public Nullable<double> OCT_QTY { get; set; }
        public Nullable<double> NOV_QTY { get; set; }
        public Nullable<double> DEC_QTY { get; set; }
        public Nullable<int> BOX_QTY { get; set; }
    
        /// <summary>
        /// Being virtual lets Entity Framework lazy-load the HIE_M row for HIE_M_ID when proxies
        /// are on. It stays null when HIE_M_ID is null.
        /// </summary>
        public virtual HIE_M HIE_M { get; set; }
    }
}
