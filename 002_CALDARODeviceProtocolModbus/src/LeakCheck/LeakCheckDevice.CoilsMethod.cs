/*
 * Sends the instrument's commands by writing true to single coils: coil 16 for Start, 17 for Stop,
 * 18 for ZeroSet and 0 for VacuumCalibrationStart. Each command takes the same _locker as the
 * register methods of LeakCheckDevice, so it waits for any poll in progress, and it connects the
 * shared client first if needed. No method here writes a coil back to false or confirms the
 * outcome; the device state shows up only in later status reads.
 */
namespace CALDARO.DeviceProtocol.Modbus.LeakCheck
{
    public partial class LeakCheckDevice
    {
        #region 方法
        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleCoil(16, true);
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleCoil(17, true);
            }
        }

        /// <summary>
        /// 调零
        /// </summary>
        public void ZeroSet()
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleCoil(18, true);
            }
        }

        /// <summary>
        /// 标定开始
        /// </summary>
        public void VacuumCalibrationStart()
        {
            lock (this._locker)
            {
                if (!this._modbusClient.Connected)
                {
                    this._modbusClient.Connect();
                }
                this._modbusClient.WriteSingleCoil(0, true);
            }
        }
        #endregion
    }
}
