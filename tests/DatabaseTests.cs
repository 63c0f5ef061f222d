/*
 * Checks that CheckRecord, User and DeviceConfiguration rows come back intact through a fresh
 * context, that validation refuses missing or overlong values before anything is written, and that
 * CheckRecord's CSV layout is fixed. xUnit builds a new instance per test, so the constructor's
 * folder switch and script run happen before each test, and Dispose undoes them afterwards.
 */
using CALDARO.Database;
using CALDARO.Database.Model;
using CsvHelper;
using System;
using System.Data.Entity.Validation;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using Xunit;

namespace CALDARO.Tests {
    // CALDARO.DeviceProtocol is also a namespace, which would hide the enum here.
    using DeviceProtocol = CALDARO.Database.Model.DeviceProtocol;

    /// <summary>
    /// Jobs 1 to 5. Each test works in a new temporary folder, where "Data Source=caldaro.db"
    /// names a fresh file, and runs caldaro_db.sql there first, as a caller does.
    /// </summary>
    public class DatabaseTests : IDisposable {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the directory from
        /// before the switch.
        /// </summary>
        private readonly string _previousFolder = Directory.GetCurrentDirectory();
        private readonly string _folder = Directory.CreateTempSubdirectory("caldaro_db_").FullName;

        public DatabaseTests() {
            // The working directory is process-wide, and it must change before the first context
            // so the relative data source resolves inside the new folder.
            Directory.SetCurrentDirectory(this._folder);
            using (CALDARODbContext db = new CALDARODbContext()) {
                db.Database.ExecuteSqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "caldaro_db.sql")));
            }
        }

        public void Dispose() {
            // The directory is restored first so the folder being removed is no longer current;
            // Delete with true removes the database file along with it.
            Directory.SetCurrentDirectory(this._previousFolder);
            Directory.Delete(this._folder, true);
        }

        /// <summary>
        /// Fills the required fields with fixed values so only code and result vary between
        /// records; fields it leaves out stay null.
        /// </summary>
        private static CheckRecord NewRecord(string code, string result) {
            return new CheckRecord { Code = code, LeakRate = "1.5E-5", OkLeakRate = "2E-5", LeakCheckPressure = "150", Result = result, DeviceName = "COM3", Time = 1765670400000 };
        }

        [Fact]
        public void CheckRecordsAreStoredAndQueried() {
            using (CALDARODbContext db = new CALDARODbContext()) {
                db.CheckRecords.Add(NewRecord("A-001", "OK"));
                db.CheckRecords.Add(NewRecord("A-002", "NG"));
                db.CheckRecords.Add(NewRecord("A-003", "OK"));
                db.SaveChanges();
            }
            // A second context reads from the file rather than from the first context's tracked
            // entities, so the asserts prove a real round trip.
            using (CALDARODbContext db = new CALDARODbContext()) {
                // The expected order A-001, A-003 relies on Ids following insertion, which makes
                // ok[1] the record A-003.
                CheckRecord[] ok = db.CheckRecords.Where(r => r.Result == "OK").OrderBy(r => r.Id).ToArray();
                Assert.Equal(new[] { "A-001", "A-003" }, ok.Select(r => r.Code));
                Assert.Equal("1.5E-5", ok[1].LeakRate);
                Assert.Equal("COM3", ok[1].DeviceName);
                Assert.Equal(1765670400000, ok[1].Time);
                Assert.Null(ok[1].DetectorName);
            }
        }

        [Fact]
        public void UsersAreStoredWithAuthorityAndEnable() {
            using (CALDARODbContext db = new CALDARODbContext()) {
                db.Users.Add(new User { Account = "1001", UserName = "Li", Password = "pw1", Authority = UserAuthority.Operator, Enable = true });
                db.Users.Add(new User { Account = "1002", UserName = "Wang", Password = "pw2", Authority = UserAuthority.Administrator, Enable = true });
                // Only this user sets CreateTime, so reading back 5 shows the value is stored as
                // given.
                db.Users.Add(new User { Account = "1003", UserName = "Zhao", Password = "pw3", Authority = UserAuthority.SuperAdministrator, Enable = false, CreateTime = 5 });
                db.SaveChanges();
            }
            using (CALDARODbContext db = new CALDARODbContext()) {
                Assert.Equal(new[] { "1001", "1002" }, db.Users.Where(u => u.Enable).OrderBy(u => u.Account).Select(u => u.Account));
                User admin = db.Users.Single(u => u.Authority == UserAuthority.SuperAdministrator);
                Assert.Equal("Zhao", admin.UserName);
                Assert.False(admin.Enable);
                Assert.Equal(5, admin.CreateTime);
            }
        }

        [Fact]
        public void DeviceConfigurationsAreStoredAndQueried() {
            using (CALDARODbContext db = new CALDARODbContext()) {
                db.DeviceConfigurations.Add(new DeviceConfiguration { DeviceName = "Leak1", Protocol = DeviceProtocol.Modbus, SerialPortNo = "COM3", BaudRate = 9600, DataBit = 8, Parity = Parity.Even, StopBit = StopBits.Two, Enable = true });
                db.DeviceConfigurations.Add(new DeviceConfiguration { DeviceName = "Leak2", Protocol = DeviceProtocol.ASCII, SerialPortNo = "COM4", BaudRate = 19200, DataBit = 7, Parity = Parity.None, StopBit = StopBits.One, Enable = false });
                db.SaveChanges();
            }
            using (CALDARODbContext db = new CALDARODbContext()) {
                // Single throws on zero or several matches, so this also proves that no other row
                // is an enabled Modbus device.
                DeviceConfiguration modbus = db.DeviceConfigurations.Single(d => d.Protocol == DeviceProtocol.Modbus && d.Enable);
                Assert.Equal(("Leak1", "COM3", 9600, 8, Parity.Even, StopBits.Two), (modbus.DeviceName, modbus.SerialPortNo, modbus.BaudRate, modbus.DataBit, modbus.Parity, modbus.StopBit));
                Assert.Equal("Leak2", db.DeviceConfigurations.Single(d => d.Parity == Parity.None).DeviceName);
            }
        }

        [Fact]
        public void SaveChangesRefusesRequiredAndMaxLengthBreaches() {
            using (CALDARODbContext db = new CALDARODbContext()) {
                // Code is the only value left out, so exactly one validation error naming Code is
                // expected.
                db.CheckRecords.Add(NewRecord(null, "OK"));
                DbEntityValidationException missing = Assert.Throws<DbEntityValidationException>(() => db.SaveChanges());
                Assert.Equal("Code", missing.EntityValidationErrors.Single().ValidationErrors.Single().PropertyName);
            }
            using (CALDARODbContext db = new CALDARODbContext()) {
                // The 21 characters in DeviceName are the breach; Single on the errors shows the
                // unset properties raise none.
                db.DeviceConfigurations.Add(new DeviceConfiguration { DeviceName = new string('x', 21), SerialPortNo = "COM3" });
                DbEntityValidationException tooLong = Assert.Throws<DbEntityValidationException>(() => db.SaveChanges());
                Assert.Equal("DeviceName", tooLong.EntityValidationErrors.Single().ValidationErrors.Single().PropertyName);
            }
            using (CALDARODbContext db = new CALDARODbContext()) {
                // Validation fails inside SaveChanges before any SQL is sent, so neither table
                // holds a row.
                Assert.Equal(0, db.CheckRecords.Count() + db.DeviceConfigurations.Count());
            }
        }

        [Fact]
        public void CsvUsesTheChineseColumnNames() {
            // Writes to memory rather than a file; disposing the CsvWriter flushes it before the
            // text is read.
            StringWriter text = new StringWriter();
            using (CsvWriter csv = new CsvWriter(text, CultureInfo.InvariantCulture)) {
                csv.WriteRecords(new[] { NewRecord("A-001", "OK") });
            }
            string[] lines = text.ToString().Split("\r\n");
            // The header must match exactly, including column order, and it is the same header the
            // example's check_records.csv gets.
            Assert.Equal("编号,编码,漏率,合格漏率,检漏压力,检测结果,检测人工号,检测人名称,设备名称,图表数据Key,时间", lines[0]);
            // Id is 0 because the record was never saved; properties that NewRecord leaves unset
            // appear as empty fields.
            Assert.Equal("0,A-001,1.5E-5,2E-5,150,OK,,,COM3,,1765670400000", lines[1]);
        }
    }
}
