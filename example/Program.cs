/*
 * Takes one reading from a leak-check device, appends it as a check record to the SQLite database,
 * and lists every stored record on the console and in a CSV file. The database script runs first.
 * Polling callbacks then complete a TaskCompletionSource that the main thread blocks on, and
 * polling is stopped before anything is stored.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using CALDARO.Database;
using CALDARO.Database.Model;
using CALDARO.DeviceProtocol.Modbus.LeakCheck;
using CsvHelper;

namespace CALDARO.Example
{
    /// <summary>
    /// The libraries' example: reads the leak-check device once, stores the check in caldaro_db
    /// and exports every check record to check_records.csv.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <serial port> <code> <ok leak rate>");
                // Exit codes are 2 for usage, 1 for a device error and 0 on success.
                return 2;
            }
            using (CALDARODbContext db = new CALDARODbContext())
            {
                // Runs caldaro_db.sql from the build output folder, not the working directory,
                // before any record is touched.
                db.Database.ExecuteSqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "caldaro_db.sql")));
            }

            // The first reading or the first error, whichever the polling reports first.
            TaskCompletionSource<LeakCheckInfo> first = new TaskCompletionSource<LeakCheckInfo>();
            LeakCheckDevice device = new LeakCheckDevice(args[0], 9600, Parity.None, StopBits.One);
            // TrySetResult and TrySetException act only on the first call, so reports from later
            // passes are ignored without throwing.
            device.InfoHandler = info => first.TrySetResult(info);
            device.ExceptionHandler = ex => first.TrySetException(ex);
            LeakCheckInfo reading;
            try
            {
                // GetResult rethrows the device's own exception rather than an AggregateException,
                // so the message below names its real type.
                reading = first.Task.GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"device error: {ex.GetType().Name}: {ex.Message}");
                return 1;
            }
            finally
            {
                // Stops polling on both the error path and the success path.
                device.StopBGTask();
            }
            Console.WriteLine($"status {reading.DeviceStatus}, port 1 pressure {reading.LeakCheckPortPressure}, exhaust pressure {reading.ExhaustPortPressure}");
            Console.WriteLine($"leak rate {reading.LeakRate}, peak value {reading.LeakRatePeakValue}");
            Console.WriteLine($"alarms {reading.NGStatus1} {reading.NGStatus2} {reading.NGStatus3} {reading.NGStatus4}, error code {reading.DeviceErrorCode}, flow path error code {reading.FlowPathErrorCode}");

            using (CALDARODbContext db = new CALDARODbContext())
            {
                // The reading's numbers are stored as ToString text in the current culture, Result
                // as the name of NGStatus2, and Time as UTC Unix milliseconds; DeviceName holds
                // the serial port name.
                db.CheckRecords.Add(new CheckRecord
                {
                    Code = args[1],
                    OkLeakRate = args[2],
                    LeakRate = reading.LeakRate.ToString(),
                    LeakCheckPressure = reading.LeakCheckPortPressure.ToString(),
                    Result = reading.NGStatus2.ToString(),
                    DeviceName = args[0],
                    Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                });
                db.SaveChanges();

                // One Id-ordered snapshot feeds the console, the CSV and the count, and it
                // includes the record just saved.
                CheckRecord[] records = db.CheckRecords.OrderBy(r => r.Id).ToArray();
                foreach (CheckRecord record in records)
                {
                    Console.WriteLine($"{record.Id} {record.Code} leak rate {record.LeakRate} (ok {record.OkLeakRate}) pressure {record.LeakCheckPressure} {record.Result} {record.DeviceName} {record.Time}");
                }
                // The path is relative, so the file is written to the working directory and
                // replaces any earlier one.
                using (StreamWriter writer = new StreamWriter("check_records.csv"))
                using (CsvWriter csv = new CsvWriter(writer, CultureInfo.InvariantCulture))
                {
                    csv.WriteRecords(records);
                }
                Console.WriteLine($"{records.Length} check records written to check_records.csv");
            }
            return 0;
        }
    }
}
