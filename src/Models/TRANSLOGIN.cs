/*
 * Entity row for a login tied to a transporter, holding user ID, password, status and
 * first-password fields.
 */
namespace FreightApp.Models
{
    using System;
    
    public class TRANSLOGIN
    {
        public long ID { get; set; }
        public string USERID { get; set; }
        public string PASSWORD { get; set; }
        /// <summary>
        /// Nullable long that matches TRANSPORTER_M.ID; when it is null, the TRANSPORTER_M
        /// navigation stays null.
        /// </summary>
        public Nullable<long> TM_ID { get; set; }
        public string ACTIVESTATUS { get; set; }
        public string FIRSTPASSWORD { get; set; }
    
        public virtual TRANSPORTER_M TRANSPORTER_M { get; set; }
    }
}
