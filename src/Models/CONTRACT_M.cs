/*
 * Entity row giving a nullable AMOUNT for a VEH_NAME, DESTINATION and MONTYR, with DTUPDATED as a
 * nullable timestamp.
 */
namespace FreightApp.Models
{
    using System;
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;
    
    public partial class CONTRACT_M
    {
        public long ID { get; set; }
        public string VEH_NAME { get; set; }
        /// <summary>
        /// MONTYR is a string, so its format is whatever the writer stores.
        /// </summary>
        public string MONTYR { get; set; }
        public Nullable<double> AMOUNT { get; set; }
        public string DESTINATION { get; set; }
        public Nullable<System.DateTime> DTUPDATED { get; set; }
    }
}
