/*
 * Drives one leak-check instrument over a Modbus serial client. It reads live measurements from
 * input registers, reads and writes alarm thresholds, units and modes in holding registers, and
 * polls the device in the background. The constructor takes a client that ModbusDeviceFactory
 * shares per serial port, sets its connect timeout and immediately starts a task that calls
 * ReadLeakCheckInfoByOneTime every 20 ms and hands each LeakCheckInfo to InfoHandler, or each
 * failure to ExceptionHandler. Every public read or write takes _locker and connects on demand, so
 * the poller and callers on other threads never interleave requests through this instance.
 * Measured values arrive as a register holding a mantissa in tenths, one holding an exponent
 * magnitude and usually one choosing the exponent's sign; the double getters compute the number,
 * and the getters ending in E return the same parts as text. Suspend and Continue pause and resume
 * polling without ending the task, and StopBGTask ends the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Ports;
using NLog;
using EasyModbus;

namespace CALDARO.DeviceProtocol.Modbus.LeakCheck
{
    /// <summary>
    /// 检漏设备
    /// </summary>
    public partial class LeakCheckDevice
    {
        #region 常量
        /// <summary>
        /// Connect timeout for the shared client, set once in the constructor and used in
        /// milliseconds by EasyModbus.
        /// </summary>
        private const int TIMEOUT = 500;
        /// <summary>
        /// Pause in milliseconds before every loop pass, paused or not, so a suspended loop still
        /// wakes about 50 times a second to recheck its flags.
        /// </summary>
        private const int INTERVAL = 20;
        #endregion

        #region 变量
        /// <summary>
        /// Called on the polling thread-pool thread with each new LeakCheckInfo. Any UI update must
        /// be marshalled by the subscriber, and the next poll waits until the call returns.
        /// </summary>
        public LeakCheckInfoHandler InfoHandler;

        /// <summary>
        /// Called on the polling thread after a failed poll has been logged. The loop keeps
        /// running, so a lasting fault such as an unopenable port is reported again on every pass,
        /// about every 20 ms plus the time the failed call took.
        /// </summary>
        public LeakCheckExceptionHandler ExceptionHandler;

        /// <summary>
        /// The factory hands the same client object to every device opened on this port name, so
        /// its settings and its connection state are shared among them.
        /// </summary>
        private ModbusClient _modbusClient;

        /// <summary>
        /// Serializes every Modbus request made through this instance, including the poller's. The
        /// private NoLock helpers rely on their caller already holding it.
        /// </summary>
        private object _locker = new object();
        /// <summary>
        /// 长时间读取是否存活
        /// </summary>
        private volatile bool _isAlive = true;

        /// <summary>
        /// Condition of the polling loop; volatile so that the false written by StopBGTask on
        /// another thread is seen at the next check. _isAlive, by contrast, only skips reads while
        /// the loop keeps running.
        /// </summary>
        private volatile bool _isRunning = true;

        /// <summary>
        /// Receives each polling failure before ExceptionHandler is called, so failures are
        /// recorded even with no handler set.
        /// </summary>
        private Logger _logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public LeakCheckDevice(string serialPort, int baudRate, Parity parity, StopBits stopBits)
        {
            // Returns the client already registered for this port name if there is one, after
            // overwriting its baud rate, parity and stop bits with these arguments. No connection
            // is opened here; the first request connects.
            this._modbusClient = ModbusDeviceFactory.GetModbusClientBySerialPort(serialPort, baudRate, parity, stopBits);
            // Set on the shared client, so it also changes the timeout seen by any other device
            // using the same port.
            this._modbusClient.ConnectionTimeout = TIMEOUT;
            // Polling starts during construction, before the caller can assign InfoHandler or
            // ExceptionHandler; readings taken before then are discarded and errors are only
            // logged.
            this.StartBGTask();
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 停止后台任务
        /// </summary>
        public void StopBGTask()
        {
            // Only clears the flag: the task finishes its current sleep and read, possibly calling
            // a handler once more, then leaves the loop. The client stays connected.
            this._isRunning = false;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public void Disconnect()
        {
            // Does not take _locker. Because every method reconnects on demand, the next request,
            // including one from the polling task if it is still running, reopens the port.
            this._modbusClient.Disconnect();
        }

        /// <summary>
        /// 启动后台任务
        /// </summary>
        private void StartBGTask()
        {
            // The task handle is not kept, so nothing waits for the loop to end; exceptions from a
            // poll or from InfoHandler are caught inside the loop.
            Task.Run(() =>
            {
                while (this._isRunning)
                {
                    // Sleeping first means the first poll comes about 20 ms after construction.
                    Thread.Sleep(INTERVAL);
                    // While Suspend has cleared this flag the loop only sleeps, leaving the port
                    // free for callers.
                    if (this._isAlive)
                    {
                        try
                        {
                            // One block read plus two small reads under a single lock hold, so the
                            // fields come from nearly the same moment.
                            LeakCheckInfo info = this.ReadLeakCheckInfoByOneTime();
                            // With no subscriber the reading is dropped; nothing is cached for
                            // later retrieval.
                            if (this.InfoHandler != null)
                            {
                                this.InfoHandler(info);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception thrown by InfoHandler itself also lands here and is
                            // treated like a read failure.
                            this._logger.Error(ex);
                            if (this.ExceptionHandler != null)
                            {
                                // An exception thrown from ExceptionHandler is not caught; it
                                // leaves the loop and ends the polling task.
                                this.ExceptionHandler(ex);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        public LeakCheckInfo ReadLeakCheckInfo()
        {
            // Fills the same status, pressures, leak rate, NG flags and error code as
            // ReadLeakCheckInfoByOneTime, but with nine separate requests instead of one block
            // read, and leaves FlowPathErrorCode and LeakRatePeakValue at 0.
            LeakCheckInfo info = new LeakCheckInfo();
            // Holding the lock across all nine reads keeps the poller from interleaving, though
            // each value is still sampled at a slightly different moment.
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
            
                // The NoLock helpers are used because _locker is already held here; each repeats
                // the connect check, which finds the client open.
                info.DeviceStatus = this.GetCurrentStatusNoLock();
                info.LeakCheckPortPressure = this.GetLeakCheckPort1PressureNoLock();
                info.ExhaustPortPressure = this.GetExhaustPortPressureNoLock();
                info.LeakRate = this.GetLeakRateNoLock();
                info.NGStatus1 = this.GetNGStatus1NoLock();
                info.NGStatus2 = this.GetNGStatus2NoLock();
                info.NGStatus3 = this.GetNGStatus3NoLock();
                info.NGStatus4 = this.GetNGStatus4NoLock();
                info.DeviceErrorCode = this.GetDeviceErrorCodeNoLock();
            }
            return info;
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        public LeakCheckInfo ReadLeakCheckInfoByOneTime()
        {
            // Reads input registers 0 through 70 in one request, so each index into data below
            // equals its register address. Two further requests fetch the peak leak rate and the
            // flow path error code, which lie outside that block.
            LeakCheckInfo info = new LeakCheckInfo();
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // A count of 71 reaches register 70, the device error code, the highest address
                // used from this block.
                int[] data = this._modbusClient.ReadInputRegisters(0, 71);
                // Cast without a check: a status number not declared in LeakCheckDeviceStatus,
                // such as 34, still becomes an enum value with that number.
                info.DeviceStatus = (LeakCheckDeviceStatus)data[0];

                // Register 6 holds the mantissa in tenths, 7 the exponent magnitude and 8 the sign
                // flag, with 0 meaning a positive exponent: 25, 3, 1 give 2.5 × 10^-3 = 0.0025,
                // while 25, 3, 0 give 2500.
                double mantissa = Convert.ToDouble(data[6]) / 10;
                int exponent = data[7];
                if (data[8] == 0)
                {
                    info.LeakCheckPortPressure = mantissa * Math.Pow(10, exponent);
                }
                else
                {
                    info.LeakCheckPortPressure = mantissa * Math.Pow(10, exponent * -1);
                }

                // Exhaust pressure uses registers 11, 12 and 13 in the same layout but builds the
                // number by formatting text and parsing it back.
                mantissa = Convert.ToDouble(data[11]) / 10;
                exponent = data[12];
                if (data[13] == 0)
                {
                    // Mantissa 2.5, exponent 3 and register 13 at 0 give the text "2.5E+3", which
                    // parses to 2500.
                    info.ExhaustPortPressure = Convert.ToDouble(mantissa.ToString() + "E+" + exponent.ToString());
                }
                else
                {
                    info.ExhaustPortPressure = Convert.ToDouble(mantissa.ToString() + "E-" + exponent.ToString());
                }

                // Zero in register 48 makes the exponent negative and any other value makes it
                // positive; this flag sets only the exponent's sign, and the leak rate itself is
                // never negative here.
                bool isLeakRateNegative = data[48] == 0;
                // The mantissa is split across two registers: 52 gives tenths and 50 hundredths,
                // so 3 and 5 make 0.3 + 0.05 = 0.35, and with register 53 at 6 and register 48 at
                // 0 the result is about 3.5 × 10^-7.
                double tenths = Convert.ToDouble(data[52]) / 10;
                double hundredths = Convert.ToDouble(data[50]) / 100;
                exponent = data[53];
                if (isLeakRateNegative)
                {
                    info.LeakRate = Convert.ToDouble((tenths + hundredths).ToString() + "E-" + exponent.ToString());
                }
                else
                {
                    info.LeakRate = Convert.ToDouble((tenths + hundredths).ToString() + "E+" + exponent.ToString());
                }
                // Registers 61 to 64 are the four alarm flags, in order NGStatus1 to NGStatus4;
                // LeakCheckNGStatus names only 0 and 1.
                info.NGStatus1 = (LeakCheckNGStatus)data[61];
                info.NGStatus2 = (LeakCheckNGStatus)data[62];
                info.NGStatus3 = (LeakCheckNGStatus)data[63];
                info.NGStatus4 = (LeakCheckNGStatus)data[64];
                info.DeviceErrorCode = data[70];
                //检漏率峰值
                data = this._modbusClient.ReadInputRegisters(231, 6);
                // Only the first two of the six registers read are used, mantissa in tenths and
                // exponent, and the exponent is always applied as negative: 12 and 8 give 1.2 ×
                // 10^-8.
                mantissa = Convert.ToDouble(data[0]) / 10;
                exponent = data[1];
                info.LeakRatePeakValue = mantissa * Math.Pow(10, exponent * -1);
                //流路错误代码
                data = this._modbusClient.ReadInputRegisters(174, 1);
                // Register 174 is stored as the raw number received.
                info.FlowPathErrorCode = data[0];
            }
            return info;
        }

        /// <summary>
        /// 获取当前状态
        /// </summary>
        public LeakCheckDeviceStatus GetCurrentStatus()
        {
            // The starting value is never returned: a failed read throws out of the method
            // instead. The same holds for the starting values in the other getters.
            LeakCheckDeviceStatus result = LeakCheckDeviceStatus.Standby;
            lock (this._locker)
            {
                // Public wrapper that adds the lock around the helper that ReadLeakCheckInfo also
                // calls; the other wrappers below follow the same pattern.
                result = this.GetCurrentStatusNoLock();
            }
            return result;
        }

        private LeakCheckDeviceStatus GetCurrentStatusNoLock()
        {
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            // Input register 0, the same register that is data[0] in the block read.
            int[] data = this._modbusClient.ReadInputRegisters(0, 1);
            return (LeakCheckDeviceStatus)data[0];
        }

        /// <summary>
        /// 读取检漏口1压力
        /// </summary>
        public double GetLeakCheckPort1Pressure()
        {
            double result = 0;
            lock (this._locker)
            {
                result = this.GetLeakCheckPort1PressureNoLock();
            }
            return result;
        }

        private double GetLeakCheckPort1PressureNoLock()
        {
            double result = 0;
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            // Three registers from 6: mantissa in tenths, exponent magnitude, then the sign flag
            // where 0 means a positive exponent.
            int[] data = this._modbusClient.ReadInputRegisters(6, 3);
            double mantissa = Convert.ToDouble(data[0]) / 10;
            int exponent = data[1];
            if (data[2] == 0)
            {
                result = mantissa * Math.Pow(10, exponent);
            }
            else
            {
                result = mantissa * Math.Pow(10, exponent * -1);
            }
            return result;
        }

        /// <summary>
        /// Returns the same three registers as text, such as "2.5E-3", instead of a number.
        /// double.ToString uses the current culture, so the decimal separator can differ from
        /// machine to machine.
        /// </summary>
        public string GetLeakCheckPort1PressureE()
        {
            string result = "";
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                int[] data = this._modbusClient.ReadInputRegisters(6, 3);
                double mantissa = Convert.ToDouble(data[0]) / 10;
                int exponent = data[1];
                if (data[2] == 0)
                {
                    result = mantissa.ToString() +  "E+" + exponent.ToString();
                }
                else
                {
                    result = mantissa.ToString() +  "E-" + exponent.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// 读取检漏口2压力
        /// </summary>
        public double GetLeakCheckPort2Pressure()
        {
            double result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Port 2 starts at register 54 but orders its fields differently from port 1:
                // offset 1 is the sign flag and offset 2 the exponent, so 54, 55, 56 holding 25,
                // 1, 3 give 2.5 × 10^-3.
                int[] data = this._modbusClient.ReadInputRegisters(54, 3);
                double mantissa = Convert.ToDouble(data[0]) / 10;
                int exponent = data[2];
                if (data[1] == 0)
                {
                    result = mantissa * Math.Pow(10, exponent);
                }
                else
                {
                    result = mantissa * Math.Pow(10, exponent * -1);
                }
            }
            return result;
        }

        /// <summary>
        /// 读取检漏口2压力-浮点型
        /// </summary>
        public string GetLeakCheckPort2PressureE()
        {
            string result = string.Empty;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Same register order as GetLeakCheckPort2Pressure, sign at offset 1 and exponent
                // at offset 2, returned as text.
                int[] data = this._modbusClient.ReadInputRegisters(54, 3);
                double mantissa = Convert.ToDouble(data[0]) / 10;
                int exponent = data[2];
                if (data[1] == 0)
                {
                    result = mantissa.ToString()  + "E+" + exponent.ToString();
                }
                else
                {
                    result = mantissa.ToString()  + "E-" + exponent.ToString();
                }
            }
            return result;
        }


        /// <summary>
        /// 读取排气口压力
        /// </summary>
        public double GetExhaustPortPressure()
        {
            double result = 0;
            lock (this._locker)
            {
                // Wrapper around the helper that ReadLeakCheckInfo calls under its own lock hold.
                result = this.GetExhaustPortPressureNoLock();
            }
            return result;
        }

        private double GetExhaustPortPressureNoLock()
        {
            double result = 0;
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            // Registers 11 to 13 in the port 1 order: mantissa in tenths, exponent, sign flag.
            int[] data = this._modbusClient.ReadInputRegisters(11, 3);
            double mantissa = Convert.ToDouble(data[0]) / 10;
            int exponent = data[1];
            if (data[2] == 0)
            {
                result = mantissa * Math.Pow(10, exponent);
            }
            else
            {
                result = mantissa * Math.Pow(10, exponent * -1);
            }
            return result;
        }

        /// <summary>
        /// Text form of GetExhaustPortPressure, for example "2.5E+3" when register 13 is 0.
        /// </summary>
        public string GetExhaustPortPressureE()
        {
            string result = string.Empty;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                int[] data = this._modbusClient.ReadInputRegisters(11, 3);
                double mantissa = Convert.ToDouble(data[0]) / 10;
                int exponent = data[1];
                //排气口压力
                if (data[2] == 0)
                {
                    result = mantissa.ToString() + "E+" + exponent.ToString();
                }
                else
                {
                    result = mantissa.ToString() + "E-" + exponent.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// 读取检漏率
        /// </summary>
        public double GetLeakRate()
        {
            double result = 0;
            lock (this._locker)
            {
                result = this.GetLeakRateNoLock();
            }
            return result;
        }

        private double GetLeakRateNoLock()
        {
            double result = 0;
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            // Six registers from 48, of which offsets 0, 2, 4 and 5 are used. Offset 1 is register
            // 49, which GetVolume reads, and offset 3 is register 51, which GetZeroSetStatus
            // reads.
            int[] data = this._modbusClient.ReadInputRegisters(48, 6);
            bool isNegative = data[0] == 0;
            double tenths = Convert.ToDouble(data[4]) / 10;
            double hundredths = Convert.ToDouble(data[2]) / 100;
            // Example: offsets 0, 2, 4, 5 holding 0, 5, 3, 6 give (0.3 + 0.05) × 10^-6, about
            // 3.5e-7; with offset 0 at 1 the same registers give about 350000.
            int exponent = data[5];
            //double数字指科学计数法小数点前为1位，如123 -> 1.23E+2, 3 -> 3E+0, 0 -> 0E+0
            if (isNegative)
            {
                result = (tenths + hundredths) * Math.Pow(10, exponent * -1);
            }
            else
            {
                result = (tenths + hundredths) * Math.Pow(10, exponent);
            }
            return result;
        }

        /// <summary>
        /// Text form of GetLeakRate from the same registers, using E- when register 48 is 0 and E+
        /// otherwise.
        /// </summary>
        public string GetLeakRateE()
        {
            string result = string.Empty;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                int[] data = this._modbusClient.ReadInputRegisters(48, 6);
                bool isNegative = data[0] == 0;
                double tenths = Convert.ToDouble(data[4]) / 10;
                double hundredths = Convert.ToDouble(data[2]) / 100;
                int exponent = data[5];
                //double数字指科学计数法小数点前为1位，如123 -> 1.23E+2, 3 -> 3E+0, 0 -> 0E+0
                if (isNegative)
                {
                    result = (tenths + hundredths).ToString()  + "E-" + exponent.ToString();
                }
                else
                {
                    result = (tenths + hundredths).ToString()  + "E+" + exponent.ToString();
                }
            }
            return result;

        }

        /// <summary>
        /// 读取调零状态
        /// </summary>
        public LeakCheckDeviceZeroSetStatus GetZeroSetStatus()
        {
            LeakCheckDeviceZeroSetStatus result = LeakCheckDeviceZeroSetStatus.NotZeroed;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Register 51 also falls inside the leak-rate block; a value other than 0 or 1
                // passes through the cast unchanged.
                result = (LeakCheckDeviceZeroSetStatus)this._modbusClient.ReadInputRegisters(51, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 读取声音大小
        /// </summary>
        public LeakCheckDeviceVolume GetVolume()
        {
            LeakCheckDeviceVolume result = LeakCheckDeviceVolume.Quiet;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Input register 49; 0 to 3 map to Quiet through Big, and other numbers pass
                // through the cast unchanged.
                result = (LeakCheckDeviceVolume)this._modbusClient.ReadInputRegisters(49, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 获取超限报警状态
        /// </summary>
        public LeakCheckNGStatus GetNGStatus()
        {
            LeakCheckNGStatus result = LeakCheckNGStatus.NoAlarm;
            lock (this._locker)
            {
                // Returns only the first alarm flag, register 61; the other three are filled into
                // the LeakCheckInfo snapshots.
                result = this.GetNGStatus1NoLock();
            }
            return result;
        }

        private LeakCheckNGStatus GetNGStatus1NoLock()
        {
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            return (LeakCheckNGStatus)this._modbusClient.ReadInputRegisters(61, 1)[0];
        }

        private LeakCheckNGStatus GetNGStatus2NoLock()
        {
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            return (LeakCheckNGStatus)this._modbusClient.ReadInputRegisters(62, 1)[0];
        }

        private LeakCheckNGStatus GetNGStatus3NoLock()
        {
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            return (LeakCheckNGStatus)this._modbusClient.ReadInputRegisters(63, 1)[0];
        }

        private LeakCheckNGStatus GetNGStatus4NoLock()
        {
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            return (LeakCheckNGStatus)this._modbusClient.ReadInputRegisters(64, 1)[0];
        }

        /// <summary>
        /// 获取设备错误代码
        /// </summary>
        public int GetDeviceErrorCode()
        {
            int result = 0;
            lock (this._locker)
            {
                result = this.GetDeviceErrorCodeNoLock();
            }
            return result;
        }

        private int GetDeviceErrorCodeNoLock()
        {
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            // Input register 70, returned as a raw number.
            return this._modbusClient.ReadInputRegisters(70, 1)[0];
        }

        /// <summary>
        /// 获取流路错误代码
        /// </summary>
        public int GetFlowPathErrorCode()
        {
            int result = 0;
            lock (this._locker)
            {
                result = this.GetFlowPathErrorCodeNoLock();
            }
            return result;
        }

        private int GetFlowPathErrorCodeNoLock()
        {
            if (!this._modbusClient.Connected)
            {
                this._modbusClient.Connect();
            }
            // Input register 174, the same register that ReadLeakCheckInfoByOneTime reads
            // separately.
            return this._modbusClient.ReadInputRegisters(174, 1)[0];
        }

        /// <summary>
        /// 获取检漏率峰值指数
        /// </summary>
        public double GetLeakRatePeakValue()
        {
            double result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Reads six registers but decodes only the first two. The exponent is always
                // applied as negative, so 12 and 8 give 1.2e-8.
                int[] data = this._modbusClient.ReadInputRegisters(231, 6);
                double mantissa = Convert.ToDouble(data[0]) / 10;
                int exponent = data[1];
                result = mantissa * Math.Pow(10, exponent * -1);
            }
            return result;
        }

        /// <summary>
        /// 获取检漏率峰值指数-浮点值
        /// </summary>
        public string GetLeakRatePeakValueE()
        {
            string result = string.Empty;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                int[] data = this._modbusClient.ReadInputRegisters(231, 6);
                double mantissa = Convert.ToDouble(data[0]) / 10;
                int exponent = data[1];
                // Always written with E-, matching the negative exponent used by
                // GetLeakRatePeakValue.
                result = mantissa.ToString() + "E-" + exponent.ToString();
            }
            return result;
        }

        /// <summary>
        /// 设置警告1基值
        /// </summary>
        public void SetWarning1BaseValue(int baseValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Holding register 0 takes the warning 1 mantissa in tenths, and register 1 its
                // exponent. They are written by separate calls that each release the lock, so a
                // read between the two sees one new and one old field.
                this._modbusClient.WriteSingleRegister(0, baseValue);
            }
        }

        /// <summary>
        /// 读取警告1
        /// </summary>
        public double GetWarning1Value()
        {
            double result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Reads mantissa and exponent in one request and always applies a negative
                // exponent: 15 and 9 become the text "1.5E-9", parsed to 1.5e-9; exponent 0 gives
                // "1.5E-0", which parses to 1.5.
                int[] data = this._modbusClient.ReadHoldingRegisters(0, 2);
                int base_value = data[0];
                int exponent_value = data[1];
                result = Convert.ToDouble(((double)base_value / 10).ToString() + "E-" + exponent_value.ToString());
            }
            return result;
        }

        /// <summary>
        /// 获取警告1的基值
        /// </summary>
        public int GetWarning1BaseValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(0, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置警告1的指数
        /// </summary>
        public void SetWarning1ExponentValue(int exponentValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Holding register 1 is read back by GetWarning1Value as the magnitude of a
                // negative exponent.
                this._modbusClient.WriteSingleRegister(1, exponentValue);
            }
        }

        /// <summary>
        /// 获取警告1的指数
        /// </summary>
        public int GetWarning1ExponentValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(1, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 读取警告2
        /// </summary>
        public double GetWarning2Value()
        {
            double result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Warning 2 sits at holding registers 38 and 39, apart from warning 1, and is
                // decoded the same way.
                int[] data = this._modbusClient.ReadHoldingRegisters(38, 2);
                int base_value = data[0];
                int exponent_value = data[1];
                result = Convert.ToDouble(((double)base_value / 10).ToString() + "E-" + exponent_value.ToString());
            }
            return result;
        }

        /// <summary>
        /// 设置警告2的基值
        /// </summary>
        public void SetWarning2BaseValue(int baseValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(38, baseValue);
            }
        }

        /// <summary>
        /// 获取警告2的基值
        /// </summary>
        public int GetWarning2BaseValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(38, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置警告2的指数值
        /// </summary>
        public void SetWarning2ExponentValue(int exponentValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(39, exponentValue);
            }
        }

        /// <summary>
        /// 获取警告2的指数值
        /// </summary>
        public int GetWarning2ExponentValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(39, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 读取警告3
        /// </summary>
        public double GetWarning3Value()
        {
            double result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Warning 3 uses holding registers 40 and 41 with the same mantissa and
                // negative-exponent layout.
                int[] data = this._modbusClient.ReadHoldingRegisters(40, 2);
                int base_value = data[0];
                int exponent_value = data[1];
                result = Convert.ToDouble(((double)base_value / 10).ToString() + "E-" + exponent_value.ToString());
            }
            return result;
        }

        /// <summary>
        /// 设置警告3的基值
        /// </summary>
        public void SetWarning3BaseValue(int baseValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(40, baseValue);
            }
        }

        /// <summary>
        /// 获取警告3的基值
        /// </summary>
        public int GetWarning3BaseValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(40, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置警告3的指数值
        /// </summary>
        public void SetWarning3ExponentValue(int exponentValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(41, exponentValue);
            }
        }

        /// <summary>
        /// 获取警告3的指数值
        /// </summary>
        public int GetWarning3ExponentValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(41, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 读取警告4
        /// </summary>
        public double GetWarning4Value()
        {
            double result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Warning 4 uses holding registers 42 and 43 with the same layout.
                int[] data = this._modbusClient.ReadHoldingRegisters(42, 2);
                int base_value = data[0];
                int exponent_value = data[1];
                result = Convert.ToDouble(((double)base_value / 10).ToString() + "E-" + exponent_value.ToString());
            }
            return result;
        }

        /// <summary>
        /// 设置警告4的基值
        /// </summary>
        public void SetWarning4BaseValue(int baseValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(42, baseValue);
            }
        }

        /// <summary>
        /// 获取警告4的基值
        /// </summary>
        public int GetWarning4BaseValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(42, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置警告4的指数值
        /// </summary>
        public void SetWarning4ExponentValue(int exponentValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(43, exponentValue);
            }
        }

        /// <summary>
        /// 获取警告4的指数值
        /// </summary>
        public int GetWarning4ExponentValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(43, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置检漏率基值
        /// </summary>
        public void SetStandardLeakRateBaseValue(int baseValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // The standard leak rate mantissa goes to holding register 4 and its exponent to
                // register 5; no method here combines the two into one number.
                this._modbusClient.WriteSingleRegister(4, baseValue);
            }
        }

        /// <summary>
        /// 获取检漏率基值
        /// </summary>
        public int GetStandardLeakRateBaseValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(4, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置检漏率指数值
        /// </summary>
        public void SetStandardLeakRateExponentValue(int exponentValue)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(5, exponentValue);
            }
        }

        /// <summary>
        /// 获取检漏率指数值
        /// </summary>
        public int GetStandardLeakRateExponentValue()
        {
            int result = 0;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = this._modbusClient.ReadHoldingRegisters(5, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 获取检漏模式
        /// </summary>
        public LeakCheckMode GetLeakCheckMode()
        {
            LeakCheckMode result = LeakCheckMode.Vacuum;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Holding register 7: 0 is Vacuum and 1 is SuctionGun; other numbers pass through
                // the cast unchanged.
                result = (LeakCheckMode)this._modbusClient.ReadHoldingRegisters(7, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置检漏模式
        /// </summary>
        public void SetLeakCheckMode(LeakCheckMode mode)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(7, (int)mode);
            }
        }

        /// <summary>
        /// 获取漏气量单位
        /// </summary>
        public LeakRateUnit GetLeakRateUnit()
        {
            LeakRateUnit result = LeakRateUnit.Pa;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Holding register 3 holds the leak-rate unit code, 0 to 4 as numbered in
                // LeakRateUnit.
                result = (LeakRateUnit)this._modbusClient.ReadHoldingRegisters(3, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置漏气量单位
        /// </summary>
        public void SetLeakRateUnit(LeakRateUnit leakRateUnit)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // The enum's underlying number is written as is, with no range check.
                this._modbusClient.WriteSingleRegister(3, (int)leakRateUnit);
            }
        }

        /// <summary>
        /// 获取压力单位
        /// </summary>
        public VacuumDegreeUnit GetVacuumDegreeUnit()
        {
            VacuumDegreeUnit result = VacuumDegreeUnit.Pa;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Holding register 8. VacuumDegreeUnit numbers mbar as 0 and Pa as 1, the reverse
                // of LeakRateUnit, where Pa is 0.
                result = (VacuumDegreeUnit)this._modbusClient.ReadHoldingRegisters(8, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置压力单位
        /// </summary>
        public void SetVacuumDegreeUnit(VacuumDegreeUnit vacuumDegreeUnit)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(8, (int)vacuumDegreeUnit);
            }
        }

        /// <summary>
        /// 获取标准漏气口类型
        /// </summary>
        public MarkLeakageType GetMarkLeakageType()
        {
            MarkLeakageType result = MarkLeakageType.External;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Holding register 31: 0 external without switch, 1 internal, 2 external with
                // switch.
                result = (MarkLeakageType)this._modbusClient.ReadHoldingRegisters(31, 1)[0];
            }
            return result;
        }

        /// <summary>
        /// 设置标准漏气口类型
        /// </summary>
        public void SetMarkLeakageType(MarkLeakageType markLeakageType)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleRegister(31, (int)markLeakageType);
            }
        }

        /// <summary>
        /// 判断警报1是否启用
        /// </summary>
        public bool IsWarning1Enable()
        {
            bool result = false;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Registers 199 to 202 are the enable flags for warnings 1 to 4. Only exactly 1
                // counts as enabled, so 2 or any other nonzero value reads as disabled.
                result = (this._modbusClient.ReadHoldingRegisters(199, 1)[0] == 1);
            }
            return result;
        }

        /// <summary>
        /// 判断警报2是否启用
        /// </summary>
        public bool IsWarning2Enable()
        {
            bool result = false;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = (this._modbusClient.ReadHoldingRegisters(200, 1)[0] == 1);
            }
            return result;
        }

        /// <summary>
        /// 判断警报3是否启用
        /// </summary>
        public bool IsWarning3Enable()
        {
            bool result = false;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = (this._modbusClient.ReadHoldingRegisters(201, 1)[0] == 1);
            }
            return result;
        }

        /// <summary>
        /// 判断警报4是否启用
        /// </summary>
        public bool IsWarning4Enable()
        {
            bool result = false;
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                result = (this._modbusClient.ReadHoldingRegisters(202, 1)[0] == 1);
            }
            return result;
        }

        /// <summary>
        /// 设置警告1启用状态
        /// </summary>
        public void SetWarning1Enable(bool enable)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                // Writes 1 or 0, the two values the IsWarning getters tell apart.
                if (enable)
                {
                    this._modbusClient.WriteSingleRegister(199, 1);
                }
                else
                {
                    this._modbusClient.WriteSingleRegister(199, 0);
                }
            }
        }

        /// <summary>
        /// 设置警告2启用状态
        /// </summary>
        public void SetWarning2Enable(bool enable)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                if (enable)
                {
                    this._modbusClient.WriteSingleRegister(200, 1);
                }
                else
                {
                    this._modbusClient.WriteSingleRegister(200, 0);
                }
            }
        }

        /// <summary>
        /// 设置警告3启用状态
        /// </summary>
        public void SetWarning3Enable(bool enable)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                if (enable)
                {
                    this._modbusClient.WriteSingleRegister(201, 1);
                }
                else
                {
                    this._modbusClient.WriteSingleRegister(201, 0);
                }
            }
        }

        /// <summary>
        /// 设置警告4启用状态
        /// </summary>
        public void SetWarning4Enable(bool enable)
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                if (enable)
                {
                    this._modbusClient.WriteSingleRegister(202, 1);
                }
                else
                {
                    this._modbusClient.WriteSingleRegister(202, 0);
                }
            }
        }

        /// <summary>
        /// 暂停长时间读取
        /// </summary>
        public void Suspend()
        {
            // Takes effect from the next pass of the loop: a poll already under way still finishes
            // and may call InfoHandler once more, and the task keeps running and sleeping.
            this._isAlive = false;
        }

        /// <summary>
        /// 继续长时间读取
        /// </summary>
        public void Continue()
        {
            // Polling resumes within about 20 ms, provided StopBGTask has not already ended the
            // loop.
            this._isAlive = true;
        }
        #endregion
    }
}
