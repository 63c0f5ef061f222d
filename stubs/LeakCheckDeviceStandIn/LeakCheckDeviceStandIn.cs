// Stand-in for the leak-check device, which is hardware we lack: a plain Modbus RTU slave
// (address 1) on a serial port with a register map of input registers 0 to 236, holding registers
// 0 to 202 and coils 0 to 18. It answers functions 3, 4, 5 and 6 from the map, stores writes, and
// has no other device behaviour: a register changes only by a write or by its owner.
using System;
using System.IO.Ports;
using System.Threading;
using EasyModbus;

namespace CALDARO.Stubs
{
    /// <summary>
    /// Modbus RTU slave with the leak-check device's register map.
    /// </summary>
    public class LeakCheckDeviceStandIn
    {
        #region 常量
        private const byte SLAVE_ADDRESS = 1;
        #endregion

        #region 变量
        private readonly SerialPort _port;

        private Thread _thread;

        private volatile bool _isRunning;
        #endregion

        #region 属性
        public int[] InputRegisters { get; } = new int[237];

        public int[] HoldingRegisters { get; } = new int[203];

        public bool[] Coils { get; } = new bool[19];
        #endregion

        #region 构造函数
        public LeakCheckDeviceStandIn(string serialPort)
        {
            this._port = new SerialPort(serialPort, 9600, Parity.None, 8, StopBits.One);
        }
        #endregion

        #region 方法
        /// <summary>
        /// <c>dotnet run --project stubs/LeakCheckDeviceStandIn -- &lt;port&gt; [register=value ...]</c>
        /// serves the port until the process ends, with the given input registers set.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: LeakCheckDeviceStandIn <serial port> [input register=value ...]");
                return 1;
            }
            LeakCheckDeviceStandIn device = new LeakCheckDeviceStandIn(args[0]);
            for (int i = 1; i < args.Length; i++)
            {
                string[] pair = args[i].Split('=');
                device.InputRegisters[int.Parse(pair[0])] = int.Parse(pair[1]);
            }
            device.Start();
            Console.WriteLine($"leak-check device stand-in: slave {SLAVE_ADDRESS} on {args[0]}; Ctrl+C ends it");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        public void Start()
        {
            this._port.Open();
            // Requests sent while the stand-in was stopped go unanswered.
            this._port.DiscardInBuffer();
            this._isRunning = true;
            this._thread = new Thread(this.Serve) { IsBackground = true };
            this._thread.Start();
        }

        public void Stop()
        {
            this._isRunning = false;
            this._thread.Join();
            this._port.Close();
        }

        private void Serve()
        {
            byte[] request = new byte[8];
            int received = 0;
            while (this._isRunning)
            {
                // Reads only bytes that have arrived: a read that times out can lose bytes that
                // arrive at that moment.
                if (this._port.BytesToRead == 0)
                {
                    Thread.Sleep(1);
                    continue;
                }
                received += this._port.Read(request, received, request.Length - received);
                // Every request of functions 3 to 6 is 8 bytes long; other frames are not served.
                if (received == request.Length)
                {
                    received = 0;
                    if (request[0] == SLAVE_ADDRESS && ModbusCrc.IsSealed(request, request.Length))
                    {
                        byte[] reply = this.Answer(request);
                        this._port.Write(reply, 0, reply.Length);
                    }
                }
            }
        }

        /// <summary>
        /// The reply to one request; an address outside the map gets exception 2, another function
        /// exception 1.
        /// </summary>
        private byte[] Answer(byte[] request)
        {
            int function = request[1];
            int address = (request[2] << 8) | request[3];
            int value = (request[4] << 8) | request[5];
            int[] registers = function == 4 ? this.InputRegisters : function == 3 ? this.HoldingRegisters : null;
            byte[] reply;
            string served;
            if (registers != null && address + value <= registers.Length)
            {
                reply = new byte[5 + 2 * value];
                reply[2] = (byte)(2 * value);
                for (int i = 0; i < value; i++)
                {
                    reply[3 + 2 * i] = (byte)(registers[address + i] >> 8);
                    reply[4 + 2 * i] = (byte)registers[address + i];
                }
                served = $"read {value} from {address}";
            }
            else if (function == 5 && address < this.Coils.Length)
            {
                this.Coils[address] = value == 0xFF00;
                reply = (byte[])request.Clone();
                served = $"coil {address} = {this.Coils[address]}";
            }
            else if (function == 6 && address < this.HoldingRegisters.Length)
            {
                this.HoldingRegisters[address] = value;
                reply = (byte[])request.Clone();
                served = $"holding register {address} = {value}";
            }
            else
            {
                reply = new byte[5];
                reply[2] = (byte)(function >= 3 && function <= 6 ? 2 : 1);
                served = $"exception {reply[2]} for address {address}";
                function |= 0x80;
            }
            reply[0] = SLAVE_ADDRESS;
            reply[1] = (byte)function;
            ModbusCrc.Seal(reply);
            Console.WriteLine($"function {request[1]}: {served}");
            return reply;
        }
        #endregion
    }
}
