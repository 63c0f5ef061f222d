// Part of the replacement for EasyModbus (see ModbusClient.cs): the CRC-16 that ends every Modbus
// RTU frame. The leak-check device stand-in compiles this file in too.
namespace EasyModbus
{
    /// <summary>
    /// CRC-16/MODBUS: polynomial 0xA001 (reflected), starting at 0xFFFF, sent low byte first.
    /// </summary>
    static class ModbusCrc
    {
        #region 方法
        /// <summary>
        /// Writes the CRC of all bytes but the last two into the last two.
        /// </summary>
        public static void Seal(byte[] frame)
        {
            int crc = Compute(frame, frame.Length - 2);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
        }

        /// <summary>
        /// Whether the first length bytes end with the CRC of those before them.
        /// </summary>
        public static bool IsSealed(byte[] frame, int length)
        {
            int crc = Compute(frame, length - 2);
            return frame[length - 2] == (byte)crc && frame[length - 1] == (byte)(crc >> 8);
        }

        private static int Compute(byte[] data, int count)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return crc;
        }
        #endregion
    }
}
