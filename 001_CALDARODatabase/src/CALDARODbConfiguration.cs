using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace CALDARO.Database {
    /// <summary>
    /// Registers the SQLite provider with EF6, which on .NET reads no &lt;system.data&gt; section;
    /// EF6 finds this class because it sits in the same assembly as CALDARODbContext.
    /// </summary>
    public class CALDARODbConfiguration : DbConfiguration {
        public CALDARODbConfiguration() {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
        }
    }
}
