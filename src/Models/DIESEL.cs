/*
 * Row pairing a MONTYRDD DateTime with a nullable PRICE_D, with no ID property.
 */
namespace FreightApp.Models
{
    using System;
    
    public partial class DIESEL
    {
        public System.DateTime MONTYRDD { get; set; }
        public Nullable<double> PRICE_D { get; set; }
    }
}
