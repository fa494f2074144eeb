/*
 * Entity row recording a TRANS value with its description and the updater's name and nullable
 * DateTime, keyed by an int ID.
 */
namespace FreightApp.Models
{
    using System;
    
    public class TRANSLOG
    {
        public int ID { get; set; }
        public string TRANS { get; set; }
        public string TRANS_DESC { get; set; }
        public string UPDATED_BY { get; set; }
        public Nullable<System.DateTime> UPDATED_DT { get; set; }
    }
}
