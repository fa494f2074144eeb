/*
 * Entity row pairing a USERID with an APP and an APP_VIEW, exposed by AdminEntities as a DbSet;
 * LoginController does not read it.
 */
namespace FreightApp.Models
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;
    
    public partial class ACCESSMATRIX
    {
        public int ID { get; set; }
        public string USERID { get; set; }
        public string APP { get; set; }
        public string APP_VIEW { get; set; }
    }
}
