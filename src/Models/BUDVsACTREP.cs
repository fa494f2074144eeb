/*
 * Plain report row, not a set in AdminEntities, holding budget and actual quantity and freight for
 * one STP_CODE, MAT and HIE.
 */
namespace FreightApp.Models
{
    public partial class BUDVsACTREP
    {
        public string STP_CODE { get; set; }
        public string CUST_NAME { get; set; }
        public string STP_NAME { get; set; }
        public string STP_LCN { get; set; }
        public string MAT { get; set; }
        public string MAT_DESC { get; set; }
        public string HIE { get; set; }
        public string HIE_DESC { get; set; }
        public double BUD_QTY { get; set; }
        public double ACT_QTY { get; set; }
        public double BUD_FRT { get; set; }
        public double ACT_FRT { get; set; }
        /// <summary>
        /// QTY_DIFF and FRT_DIFF are stored as given; nothing here computes them, so their sign is
        /// set by whoever fills the row.
        /// </summary>
        public double QTY_DIFF { get; set; }
        public double FRT_DIFF { get; set; }
    }
}
