/*
 * Plain credential and status model; FreightEntities has no set for it, so it is not queried
 * through that context.
 */
namespace FreightApp.Models
{
    public class LOGIN
    {
        public string USERID { get; set; }
        public string PASSWORD { get; set; }
        public string REGID { get; set; }
        public string ACTIVESTATUS { get; set; }
        public long ID { get; set; }
        public string FIRSTPASSWORD { get; set; }
    }
}
