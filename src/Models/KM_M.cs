/*
 * Entity row giving a destination's state, zone, KM and TRANSIT_TM, linked to ZONE_M through the
 * nullable int ZONE_ID.
 */
namespace FreightApp.Models
{
    using System;
    
    public class KM_M
    {
        public long ID { get; set; }
        public string STATE { get; set; }
        public string ZONE { get; set; }
        public string DESTINATION { get; set; }
        public Nullable<int> KM { get; set; }
        public Nullable<int> TRANSIT_TM { get; set; }
        public Nullable<int> ZONE_ID { get; set; }
    
        /// <summary>
        /// Stays null when ZONE_ID is null.
        /// </summary>
        public virtual ZONE_M ZONE_M { get; set; }
    }
}
