// Replacement for EasyModbus's ModbusClient, which no registry here serves: a Modbus RTU master on
// System.IO.Ports.SerialPort (slave address 1, 8 data bits) with only the members that CALDARO
// calls, for functions 3, 4, 5 and 6.
using System;
using System.IO;
using System.IO.Ports;

namespace EasyModbus
{
    /// <summary>
    /// Modbus RTU master on one serial port.
    /// </summary>
    public class ModbusClient
    {
        #region 常量
        private const byte SLAVE_ADDRESS = 1;
        #endregion

        #region 变量
        /// <summary>
        /// Held for a whole request and its reply, and for connecting, so devices that share this
        /// client never interleave on the line.
        /// </summary>
        private readonly object _line = new object();

        private SerialPort _port;
        #endregion

        #region 属性
        /// <summary>
        /// Name of the serial port.
        /// </summary>
        public string SerialPort { get; set; }

        public int Baudrate { get; set; } = 9600;

        public Parity Parity { get; set; } = Parity.None;

        public StopBits StopBits { get; set; } = StopBits.One;

        /// <summary>
        /// How long a reply may take to begin, in milliseconds.
        /// </summary>
        public int ConnectionTimeout { get; set; } = 1000;

        public bool Connected
        {
            get { return this._port != null && this._port.IsOpen; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// Opens the port with the current settings; does nothing when it is open already.
        /// </summary>
        public void Connect()
        {
            lock (this._line)
            {
                if (!this.Connected)
                {
                    this._port = new SerialPort(this.SerialPort, this.Baudrate, this.Parity, 8, this.StopBits);
                    this._port.Open();
                }
            }
        }

        public void Disconnect()
        {
            lock (this._line)
            {
                this._port?.Close();
            }
        }

        /// <summary>
        /// Function 4.
        /// </summary>
        public int[] ReadInputRegisters(int startingAddress, int quantity)
        {
            return this.ReadRegisters(4, startingAddress, quantity);
        }

        /// <summary>
        /// Function 3.
        /// </summary>
        public int[] ReadHoldingRegisters(int startingAddress, int quantity)
        {
            return this.ReadRegisters(3, startingAddress, quantity);
        }

        /// <summary>
        /// Function 5.
        /// </summary>
        public void WriteSingleCoil(int startingAddress, bool value)
        {
            this.Transact(5, startingAddress, value ? 0xFF00 : 0, 8);
        }

        /// <summary>
        /// Function 6.
        /// </summary>
        public void WriteSingleRegister(int startingAddress, int value)
        {
            this.Transact(6, startingAddress, value, 8);
        }

        private int[] ReadRegisters(byte function, int startingAddress, int quantity)
        {
            byte[] reply = this.Transact(function, startingAddress, quantity, 5 + 2 * quantity);
            int[] values = new int[quantity];
            for (int i = 0; i < quantity; i++)
            {
                values[i] = (reply[3 + 2 * i] << 8) | reply[4 + 2 * i];
            }
            return values;
        }

        /// <summary>
        /// Sends one request (address, function, two 16-bit fields, CRC) and reads its reply of
        /// replyLength bytes, or the 5 bytes of an exception reply.
        /// </summary>
        private byte[] Transact(byte function, int address, int value, int replyLength)
        {
            byte[] request = { SLAVE_ADDRESS, function, (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value, 0, 0 };
            ModbusCrc.Seal(request);
            byte[] reply = new byte[replyLength];
            int received = 0;
            lock (this._line)
            {
                this._port.DiscardInBuffer();
                this._port.ReadTimeout = this.ConnectionTimeout;
                this._port.Write(request, 0, request.Length);
                // Read throws TimeoutException when nothing comes within ConnectionTimeout.
                while (received < replyLength)
                {
                    received += this._port.Read(reply, received, replyLength - received);
                    if (received >= 2 && (reply[1] & 0x80) != 0)
                    {
                        replyLength = 5;
                    }
                }
            }
            if (reply[0] != SLAVE_ADDRESS || (reply[1] & 0x7F) != function)
            {
                throw new IOException($"Modbus reply of slave {reply[0]}, function {reply[1]}, does not answer function {function} of slave {SLAVE_ADDRESS}");
            }
            if (!ModbusCrc.IsSealed(reply, replyLength))
            {
                throw new IOException($"Modbus reply to function {function} fails its CRC check");
            }
            if ((reply[1] & 0x80) != 0)
            {
                throw new IOException($"Modbus exception code {reply[2]} in reply to function {function} at address {address}");
            }
            return reply;
        }
        #endregion
    }
}
