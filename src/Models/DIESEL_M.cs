/*
 * Entity row holding MONTYRDD as text with a nullable PRICE_D, an int ID and a nullable DT. DIESEL
 * holds the same pair with MONTYRDD as a DateTime.
 */
namespace FreightApp.Models
{
    using System;
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;
    
    public partial class DIESEL_M
    {
        public int ID { get; set; }
        public string MONTYRDD { get; set; }
        public Nullable<double> PRICE_D { get; set; }
        public Nullable<System.DateTime> DT { get; set; }
    }
}
