/*
 * Maps a USERID to an APPNAME. The GET Index in LoginController offers the distinct APPNAME values
 * of a user's rows.
 */
namespace FreightApp.Models
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;
    
    public partial class APPMATRIX
    {
        public long ID { get; set; }
        public string APPNAME { get; set; }
        public string USERID { get; set; }
    }
}
