/*
 * Entity row describing a vendor by code, name, type, address and contacts. Its virtual TRANSLOGIN
 * collection gathers the logins whose TM_ID points at this row.
 */
namespace FreightApp.Models
{
    using System.Collections.Generic;
    
    public class TRANSPORTER_M
    {
        public TRANSPORTER_M()
        {
            // Starts the collection empty so adding logins or counting them works before loading.
            this.TRANSLOGIN = new HashSet<TRANSLOGIN>();
        }
    
        public long ID { get; set; }
        public string VEN_CODE { get; set; }
        public string VEN_NAME { get; set; }
        public string VEN_TYPE { get; set; }
        public string VEN_ADDR { get; set; }
        public string CONTACT_PER { get; set; }
        public string CONTACT { get; set; }
        public string EMAIL { get; set; }
    
        public virtual ICollection<TRANSLOGIN> TRANSLOGIN { get; set; }
    }
}
