namespace FreightApp.Models
{
    using System.Collections.Generic;
    
    public class ZONE_M
    {
        /// <summary>
        /// Initialised so distance rows can be attached to a new zone without a null check.
        /// </summary>
        public ZONE_M()
        {
            this.KM_M = new HashSet<KM_M>();
        }
    
        public int ID { get; set; }
        public string STATE { get; set; }
        public string ZONE { get; set; }
    
        public virtual ICollection<KM_M> KM_M { get; set; }
    }
}
