/*
 * Entity row keyed by ID, holding segment, description, party and territory text, with a virtual
 * BUDGET collection that links it to its related BUDGET rows.
 */
namespace FreightApp.Models
{
    using System.Collections.Generic;
    
    public class HIE_M
    {
        public HIE_M()
        {
            // Starts the collection empty so code can add to it or count it before anything is
            // loaded.
            this.BUDGET = new HashSet<BUDGET>();
        }
    
        public long ID { get; set; }
        public string SEG { get; set; }
        public string HIE_NO { get; set; }
        public string HIE_DESC { get; set; }
        public string SOLD_TO_PARTY_CD { get; set; }
        public string SOLD_TO_PARTY_NM { get; set; }
        public string SHIP_TO_PARTY_LCN { get; set; }
        public string TERRETORY { get; set; }
    
        public virtual ICollection<BUDGET> BUDGET { get; set; }
    }
}
