/*
 * Entity row of customer master data: code, name, address parts, country, telephone, fax, and the
 * INDUS and DIST fields. Every field is a string except the long ID.
 */
namespace FreightApp.Models
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;
    
    public partial class CUSTOMER_M
    {
        public long ID { get; set; }
        public string CUST_CODE { get; set; }
        public string CUST_NAME { get; set; }
        public string CUST_ADDR { get; set; }
        /// <summary>
        /// CONTRACT_M also carries a DESTINATION string; no key or navigation here ties the two.
        /// </summary>
        public string DESTINATION { get; set; }
        public string STATE { get; set; }
        public string CNTRY_CODE { get; set; }
        public string CNTRY_NAME { get; set; }
        public string CITY { get; set; }
        public string POST_CODE { get; set; }
        public string STREET { get; set; }
        public string TELEPH { get; set; }
        public string FAX { get; set; }
        public string INDUS { get; set; }
        public string DIST { get; set; }
    }
}
