/*
 * Entity row recording an error number, description and message with the controller and action
 * names, plus a nullable CREATED_DATE.
 */
namespace FreightApp.Models
{
    using System;
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;
    
    public partial class CUSTOM_ERROR
    {
        public long ID { get; set; }
        public Nullable<long> ERROR_NO { get; set; }
        public string ERROR_DESC { get; set; }
        public string ERROR_MSG { get; set; }
        public string CONTROLLERNAME { get; set; }
        public string ACTIONNAME { get; set; }
        /// <summary>
        /// Because CREATED_DATE is nullable, a row saved without a date is still accepted.
        /// </summary>
        public Nullable<System.DateTime> CREATED_DATE { get; set; }
    }
}
