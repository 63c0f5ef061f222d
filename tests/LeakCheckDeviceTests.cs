using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using CALDARO.DeviceProtocol.Modbus;
using CALDARO.DeviceProtocol.Modbus.LeakCheck;
using CALDARO.Stubs;
using EasyModbus;
using Xunit;

namespace CALDARO.Tests
{
    /// <summary>
    /// Jobs 6 to 13: each test runs socat with a new pair of links in a temporary folder, the
    /// device stand-in on link B and LeakCheckDevice on link A.
    /// </summary>
    public class LeakCheckDeviceTests : IDisposable
    {
        #region 变量
        /// <summary>
        /// Holds both links; Dispose deletes it only after socat has exited.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("caldaro_line_").FullName;

        private readonly Process _socat;

        private readonly LeakCheckDeviceStandIn _standIn;

        private string PortA => Path.Combine(this._folder, "A");
        #endregion

        #region 构造函数
        public LeakCheckDeviceTests()
        {
            string portB = Path.Combine(this._folder, "B");
            // The raw and echo=0 options keep the ptys from translating bytes or echoing them
            // back, either of which would corrupt binary Modbus frames.
            this._socat = Process.Start("socat", $"pty,raw,echo=0,link={this.PortA} pty,raw,echo=0,link={portB}");
            // Process.Start returns before socat has made the links, so the test waits for both
            // files before opening them.
            WaitFor(() => File.Exists(this.PortA) && File.Exists(portB));
            this._standIn = new LeakCheckDeviceStandIn(portB);
            // The stand-in prints a line a request; here nobody reads them.
            Console.SetOut(TextWriter.Null);
            // The worked examples of the code's comments: port 1 at 25, 3, 1 is 2.5E-3, the leak
            // rate at 12, 34 and exponent 5 (negative) is 1.54E-5.
            int[] registers = this._standIn.InputRegisters;
            (registers[0], registers[6], registers[7], registers[8]) = (33, 25, 3, 1);
            (registers[11], registers[12], registers[13]) = (15, 2, 0);
            (registers[48], registers[49], registers[50], registers[51], registers[52], registers[53]) = (0, 2, 34, 1, 12, 5);
            (registers[54], registers[55], registers[56]) = (40, 0, 1);
            (registers[60], registers[61], registers[62], registers[63], registers[64]) = (99, 1, 0, 1, 0);
            (registers[70], registers[174], registers[231], registers[232]) = (7, 5, 20, 3);
            // Serving starts only after the registers are set, so no request can see the zeroed
            // map.
            this._standIn.Start();
        }

        public void Dispose()
        {
            this._standIn.Stop();
            this._socat.Kill();
            this._socat.WaitForExit();
            Directory.Delete(this._folder, true);
        }
        #endregion

        #region 方法
        /// <summary>
        /// Polls every 10 ms for up to 5 s; the condition is checked once more after the loop, so
        /// the assert reports the final state.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
            Assert.True(condition(), "timed out");
        }

        private LeakCheckDevice NewDevice(string serialPort, ConcurrentQueue<LeakCheckInfo> infos, ConcurrentQueue<Exception> errors)
        {
            LeakCheckDevice device = new LeakCheckDevice(serialPort, 9600, Parity.None, StopBits.One);
            // Concurrent queues let the test thread count and enumerate reports while polling adds
            // them.
            device.InfoHandler = infos.Enqueue;
            device.ExceptionHandler = errors.Enqueue;
            return device;
        }

        /// <summary>
        /// A device on link A whose polling is ended, so that only the test's calls use the line.
        /// </summary>
        private LeakCheckDevice NewDeviceWithoutPolling()
        {
            LeakCheckDevice device = new LeakCheckDevice(this.PortA, 9600, Parity.None, StopBits.One);
            device.StopBGTask();
            return device;
        }

        [Fact]
        public void PollingReportsReadingsAndErrorsAndPausesOnSuspend()
        {
            ConcurrentQueue<LeakCheckInfo> infos = new ConcurrentQueue<LeakCheckInfo>();
            ConcurrentQueue<Exception> errors = new ConcurrentQueue<Exception>();
            LeakCheckDevice device = this.NewDevice(this.PortA, infos, errors);
            WaitFor(() => infos.Count >= 3);
            Assert.All(infos, info => Assert.Equal(LeakCheckDeviceStatus.LeakChecking, info.DeviceStatus));

            device.Suspend();
            // The 300 ms let a pass that was under way finish; after that, 200 more ms must add no
            // reading.
            Thread.Sleep(300);
            int count = infos.Count;
            Thread.Sleep(200);
            Assert.Equal(count, infos.Count);
            device.Continue();
            // More than two new readings after Continue show that polling resumed.
            WaitFor(() => infos.Count > count + 2);
            Assert.Empty(errors);

            // A silent device: each pass reports a timeout and polling goes on.
            this._standIn.Stop();
            WaitFor(() => errors.Count >= 2);
            // Every error must be a TimeoutException from the serial read, not an IOException
            // about a bad reply.
            Assert.All(errors, error => Assert.IsType<TimeoutException>(error));
            device.StopBGTask();

            // A port that does not exist is reported too, again on every pass.
            ConcurrentQueue<Exception> missing = new ConcurrentQueue<Exception>();
            // Its reading queue is discarded; only the number of errors is checked, not their
            // type.
            LeakCheckDevice lost = this.NewDevice(Path.Combine(this._folder, "missing"), new ConcurrentQueue<LeakCheckInfo>(), missing);
            WaitFor(() => missing.Count >= 2);
            lost.StopBGTask();
        }

        [Fact]
        public void BulkAndPerFieldReadingsAgree()
        {
            LeakCheckDevice device = this.NewDeviceWithoutPolling();
            LeakCheckInfo bulk = device.ReadLeakCheckInfoByOneTime();
            LeakCheckInfo single = device.ReadLeakCheckInfo();
            foreach (LeakCheckInfo info in new[] { bulk, single })
            {
                Assert.Equal(LeakCheckDeviceStatus.LeakChecking, info.DeviceStatus);
                // The third argument of Assert.Equal for doubles is the number of decimal places
                // compared after rounding, 12 here for a value of 2.5E-3.
                Assert.Equal(2.5E-3, info.LeakCheckPortPressure, 12);
                Assert.Equal(150, info.ExhaustPortPressure, 9);
                Assert.Equal(1.54E-5, info.LeakRate, 15);
                Assert.Equal((LeakCheckNGStatus.InAlarm, LeakCheckNGStatus.NoAlarm, LeakCheckNGStatus.InAlarm, LeakCheckNGStatus.NoAlarm), (info.NGStatus1, info.NGStatus2, info.NGStatus3, info.NGStatus4));
                Assert.Equal(7, info.DeviceErrorCode);
            }
            // Peak value and flow path error code are checked only for the bulk reading.
            Assert.Equal(2E-3, bulk.LeakRatePeakValue, 12);
            Assert.Equal(5, bulk.FlowPathErrorCode);
        }

        [Fact]
        public void SingleReadingsDecodeTheirRegisters()
        {
            LeakCheckDevice device = this.NewDeviceWithoutPolling();
            Assert.Equal(LeakCheckDeviceStatus.LeakChecking, device.GetCurrentStatus());
            Assert.Equal(2.5E-3, device.GetLeakCheckPort1Pressure(), 12);
            // The E forms drop trailing zeros from the mantissa and always sign the exponent, as
            // in 2.5E-3, 4E+1 and 1.5E+2.
            Assert.Equal("2.5E-3", device.GetLeakCheckPort1PressureE());
            Assert.Equal(40, device.GetLeakCheckPort2Pressure(), 9);
            Assert.Equal("4E+1", device.GetLeakCheckPort2PressureE());
            Assert.Equal(150, device.GetExhaustPortPressure(), 9);
            Assert.Equal("1.5E+2", device.GetExhaustPortPressureE());
            Assert.Equal(1.54E-5, device.GetLeakRate(), 15);
            Assert.Equal("1.54E-5", device.GetLeakRateE());
            Assert.Equal(2E-3, device.GetLeakRatePeakValue(), 12);
            Assert.Equal("2E-3", device.GetLeakRatePeakValueE());
            Assert.Equal(LeakCheckDeviceZeroSetStatus.Zeroing, device.GetZeroSetStatus());
            Assert.Equal(LeakCheckDeviceVolume.Medium, device.GetVolume());
            Assert.Equal(LeakCheckNGStatus.InAlarm, device.GetNGStatus());
            Assert.Equal(7, device.GetDeviceErrorCode());
            Assert.Equal(5, device.GetFlowPathErrorCode());
        }

        [Fact]
        public void CommandsWriteTheirCoils()
        {
            LeakCheckDevice device = this.NewDeviceWithoutPolling();
            bool[] coils = this._standIn.Coils;
            device.Start();
            Assert.True(coils[16]);
            device.Stop();
            Assert.True(coils[17]);
            device.ZeroSet();
            Assert.True(coils[18]);
            // Coil 0 is still false here, so none of the three earlier commands touched it.
            Assert.False(coils[0]);
            device.VacuumCalibrationStart();
            Assert.True(coils[0]);
        }

        [Fact]
        public void AlarmSettingsAreReadBack()
        {
            LeakCheckDevice device = this.NewDeviceWithoutPolling();
            device.SetWarning1BaseValue(15);
            device.SetWarning1ExponentValue(4);
            device.SetWarning2BaseValue(25);
            device.SetWarning2ExponentValue(5);
            device.SetWarning3BaseValue(35);
            device.SetWarning3ExponentValue(6);
            device.SetWarning4BaseValue(45);
            device.SetWarning4ExponentValue(7);
            Assert.Equal((15, 4, 25, 5, 35, 6, 45, 7), (device.GetWarning1BaseValue(), device.GetWarning1ExponentValue(), device.GetWarning2BaseValue(), device.GetWarning2ExponentValue(), device.GetWarning3BaseValue(), device.GetWarning3ExponentValue(), device.GetWarning4BaseValue(), device.GetWarning4ExponentValue()));
            // Each level is base/10 × 10^-exponent: base 15 with exponent 4 gives 1.5 × 10^-4 =
            // 1.5E-4, and 45 with 7 gives 4.5E-7.
            Assert.Equal((1.5E-4, 2.5E-5, 3.5E-6, 4.5E-7), (device.GetWarning1Value(), device.GetWarning2Value(), device.GetWarning3Value(), device.GetWarning4Value()));
            // Warning 1's base and exponent sit in holding registers 0 and 1, and warnings 2 to 4
            // sit in the pairs 38-39, 40-41 and 42-43.
            Assert.Equal(new[] { 15, 4, 25, 5, 35, 6, 45, 7 }, new[] { 0, 1, 38, 39, 40, 41, 42, 43 }.Select(i => this._standIn.HoldingRegisters[i]));

            device.SetWarning1Enable(true);
            device.SetWarning3Enable(true);
            // Enabling warnings 1 and 3 leaves 2 and 4 off, and the next three writes change only
            // their own flags, so each enable is stored independently.
            Assert.Equal((true, false, true, false), (device.IsWarning1Enable(), device.IsWarning2Enable(), device.IsWarning3Enable(), device.IsWarning4Enable()));
            device.SetWarning1Enable(false);
            device.SetWarning2Enable(true);
            device.SetWarning4Enable(true);
            Assert.Equal((false, true, true, true), (device.IsWarning1Enable(), device.IsWarning2Enable(), device.IsWarning3Enable(), device.IsWarning4Enable()));
        }

        [Fact]
        public void StandardLeakRateIsReadBack()
        {
            LeakCheckDevice device = this.NewDeviceWithoutPolling();
            device.SetStandardLeakRateBaseValue(32);
            device.SetStandardLeakRateExponentValue(8);
            Assert.Equal((32, 8), (device.GetStandardLeakRateBaseValue(), device.GetStandardLeakRateExponentValue()));
            // The pair lands in holding registers 4 and 5 as the raw integers written.
            Assert.Equal((32, 8), (this._standIn.HoldingRegisters[4], this._standIn.HoldingRegisters[5]));
        }

        [Fact]
        public void ModesAndUnitsAreReadBack()
        {
            LeakCheckDevice device = this.NewDeviceWithoutPolling();
            device.SetLeakCheckMode(LeakCheckMode.SuctionGun);
            device.SetLeakRateUnit(LeakRateUnit.Torr);
            device.SetVacuumDegreeUnit(VacuumDegreeUnit.Atm);
            device.SetMarkLeakageType(MarkLeakageType.ExternalWithSwitch);
            Assert.Equal((LeakCheckMode.SuctionGun, LeakRateUnit.Torr, VacuumDegreeUnit.Atm, MarkLeakageType.ExternalWithSwitch), (device.GetLeakCheckMode(), device.GetLeakRateUnit(), device.GetVacuumDegreeUnit(), device.GetMarkLeakageType()));
            // Enum values map to holding registers as SuctionGun 1 in register 7, Torr 4 in 3, Atm
            // 2 in 8 and ExternalWithSwitch 2 in 31.
            Assert.Equal(new[] { 1, 4, 2, 2 }, new[] { 7, 3, 8, 31 }.Select(i => this._standIn.HoldingRegisters[i]));
        }

        [Fact]
        public void DevicesOnOnePortShareOneClient()
        {
            ConcurrentQueue<Exception> errors = new ConcurrentQueue<Exception>();
            ConcurrentQueue<LeakCheckInfo> firstInfos = new ConcurrentQueue<LeakCheckInfo>();
            ConcurrentQueue<LeakCheckInfo> secondInfos = new ConcurrentQueue<LeakCheckInfo>();
            // Both devices open the same link A and poll at once; their readings go to separate
            // queues but share one error queue.
            LeakCheckDevice first = this.NewDevice(this.PortA, firstInfos, errors);
            LeakCheckDevice second = this.NewDevice(this.PortA, secondInfos, errors);
            // Two clients on one line would take each other's replies.
            WaitFor(() => firstInfos.Count >= 20 && secondInfos.Count >= 20);
            first.StopBGTask();
            second.StopBGTask();
            // No errors, and every reading in both queues carrying the preset values, show that
            // the two pollers never got each other's replies.
            Assert.Empty(errors);
            Assert.All(firstInfos, info => Assert.Equal(1.54E-5, info.LeakRate, 15));
            Assert.All(secondInfos, info => Assert.Equal(2.5E-3, info.LeakCheckPortPressure, 12));

            // Reflection reads the private _modbusClient field, and Assert.Same shows both devices
            // hold one client object for the port.
            FieldInfo field = typeof(LeakCheckDevice).GetField("_modbusClient", BindingFlags.NonPublic | BindingFlags.Instance);
            ModbusClient client = (ModbusClient)field.GetValue(first);
            Assert.Same(client, field.GetValue(second));
            // Lets a pass that is under way end before the line is closed.
            Thread.Sleep(300);
            // Disconnecting through one device closes the shared client for both.
            first.Disconnect();
            Assert.False(client.Connected);
            // The second device's next read still returns 7 and leaves the client connected again,
            // so a closed client is reopened by the next request.
            Assert.Equal(7, second.GetDeviceErrorCode());
            Assert.True(client.Connected);
        }
        #endregion
    }
}
