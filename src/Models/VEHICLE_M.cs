/*
 * Entity row for a vehicle type; VEH_AVG is text, while LOADABILITY is a nullable int.
 */
namespace FreightApp.Models
{
    using System;
    
    public class VEHICLE_M
    {
        public long ID { get; set; }
        public string VEH_NAME { get; set; }
        public string VEH_CODE { get; set; }
        public string VEH_AVG { get; set; }
        public Nullable<int> LOADABILITY { get; set; }
    }
}
