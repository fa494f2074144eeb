/*
 * Entity Framework context bound to the connection string named AdminEntities, giving
 * LoginController its LOGIN and APPMATRIX sets alongside the other admin tables.
 */
namespace FreightApp.Models
{
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Infrastructure;

    public partial class AdminEntities : DbContext
    {
        public AdminEntities()
            : base("name=AdminEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // If Entity Framework ever calls this, because the connection string supplies no model
            // metadata, any use of the context fails with UnintentionalCodeFirstException instead
            // of building a model by convention.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<ACCESSMATRIX> ACCESSMATRIX { get; set; }
        public virtual DbSet<APPLICATION> APPLICATION { get; set; }
        public virtual DbSet<APPMATRIX> APPMATRIX { get; set; }
        public virtual DbSet<CUSTOM_ERROR> CUSTOM_ERROR { get; set; }
        public virtual DbSet<LOGIN> LOGIN { get; set; }
    }
}
