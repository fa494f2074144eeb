/*
 * Entity Framework context that exposes one DbSet per mapped table. It reads its connection and
 * mapping settings from the configuration entry named FreightEntities. Queries and saves on any of
 * these sets share the one context instance and its change tracking.
 */
namespace FreightApp.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public class FreightEntities : DbContext
    {
        /// <summary>
        /// The "name=" form requires a matching connection string in configuration; without it,
        /// construction fails rather than creating a new database by convention.
        /// </summary>
        public FreightEntities()
            : base("name=FreightEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Code First from building a model, so the model must come from
            // the mapping metadata named in the connection string.
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<BUDGET> BUDGET { get; set; }
        public DbSet<CONTRACT_M> CONTRACT_M { get; set; }
        public DbSet<CUSTOMER_M> CUSTOMER_M { get; set; }
        public DbSet<DIESEL_M> DIESEL_M { get; set; }
        public DbSet<HIE_M> HIE_M { get; set; }
        public DbSet<KM_M> KM_M { get; set; }
        public DbSet<SALES> SALES { get; set; }
        public DbSet<SETTINGS> SETTINGS { get; set; }
        public DbSet<TRANSINVOICE> TRANSINVOICE { get; set; }
        public DbSet<TRANSLOG> TRANSLOG { get; set; }
        public DbSet<TRANSLOGIN> TRANSLOGIN { get; set; }
        public DbSet<TRANSPORTER_M> TRANSPORTER_M { get; set; }
        public DbSet<VEHICLE_M> VEHICLE_M { get; set; }
        public DbSet<ZONE_M> ZONE_M { get; set; }
    }
}
