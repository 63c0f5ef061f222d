/*
 * Entity Framework session over the database named by the caldaro_db connection string, exposing
 * check records, users and device configurations as queryable tables.
 */
using CALDARO.Database.Model;
using System.Data.Entity;
namespace CALDARO.Database {
    public class CALDARODbContext : DbContext {
        public CALDARODbContext() : base("name=caldaro_db") { }

        public DbSet<CheckRecord> CheckRecords { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<DeviceConfiguration> DeviceConfigurations { get; set; }
    }
}
