/*
 * Keeps one EasyModbus client per serial port name, so every device opened on the same name shares
 * one connection object. Under a static lock, the first request for a name creates and registers a
 * client with the given settings; later requests return that client after overwriting any
 * differing baud rate, parity or stop bits, which then apply to all its users. Clients are never
 * removed from the list.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using EasyModbus;

namespace CALDARO.DeviceProtocol.Modbus
{
    static class ModbusDeviceFactory
    {
        private static object _lock = new object();

        private static List<ModbusClient> _modbusClients = new List<ModbusClient>();

        public static ModbusClient GetModbusClientBySerialPort(string serialPort, int baudRate, Parity parity, StopBits stopBits)
        {
            ModbusClient client = null;
            lock (_lock)
            {
                // Names are compared by exact, case-sensitive string equality, so "COM3" and
                // "com3" get separate clients.
                if (!_modbusClients.Any(x => x.SerialPort == serialPort))
                {
                    client = new ModbusClient();
                    client.SerialPort = serialPort;
                    client.Baudrate = baudRate;
                    client.Parity = parity;
                    client.StopBits = stopBits;
                    _modbusClients.Add(client);
                }
                else
                {
                    client = _modbusClients.First(x => x.SerialPort == serialPort);
                    if(client.Baudrate != baudRate)
                    {
                        client.Baudrate = baudRate;
                    }
                    if(client.Parity != parity)
                    {
                        client.Parity = parity;
                    }
                    if (client.StopBits != stopBits)
                    {
                        client.StopBits = stopBits;
                    }
                }
            }
            return client;
        }
    }
}
