/*
 * Entity Framework context exposing the seven entity sets of the core model. It is created either
 * from configuration or around an existing ObjectContext.
 */
namespace QuabeVan.Data
{
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Infrastructure;
    
    public class tpcoreEntities : DbContext
    {
        /// <summary>
        /// With owns set, disposing this context disposes the ObjectContext too.
        /// </summary>
        public tpcoreEntities(ObjectContext objectContext, bool owns)
            : base(objectContext, owns)
        {
        }
        /// <summary>
        /// Reads the connection string named tpcoreEntities, which must carry model metadata.
        /// </summary>
        public tpcoreEntities()
            : base("name=tpcoreEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The model comes from metadata resources, not code. If Entity Framework tries to
            // build the model by convention, this throws instead of guessing a schema.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<ManifestStage> ManifestStages { get; set; }
        public virtual DbSet<Manifest> Manifests { get; set; }
        public virtual DbSet<Role> Roles { get; set; }
        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<ManifestType> ManifestTypes { get; set; }
        public virtual DbSet<Package>  Packages { get; set; }
        public virtual DbSet<Customer> Customers { get; set; }
    }
}
