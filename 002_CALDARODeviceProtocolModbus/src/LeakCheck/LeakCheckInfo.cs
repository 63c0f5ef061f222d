using System;

namespace CALDARO.DeviceProtocol.Modbus.LeakCheck
{
    /// <summary>
    /// 检漏设备信息
    /// </summary>
    public class LeakCheckInfo : ICloneable
    {
        /// <summary>
        /// 工作状态
        /// </summary>
        public LeakCheckDeviceStatus DeviceStatus { get; set; }

        /// <summary>
        /// 检漏口1压力
        /// </summary>
        public double LeakCheckPortPressure { get; set; }

        /// <summary>
        /// 排气口压力
        /// </summary>
        public double ExhaustPortPressure { get; set; }

        /// <summary>
        /// 检漏率
        /// </summary>
        public double LeakRate { get; set; }

        /// <summary>
        /// 换气扇报警状态
        /// </summary>
        public LeakCheckNGStatus NGStatus1 { get; set; }

        /// <summary>
        /// 检漏报警状态
        /// </summary>
        public LeakCheckNGStatus NGStatus2 { get; set; }

        /// <summary>
        /// 真空度报警状态
        /// </summary>
        public LeakCheckNGStatus NGStatus3 { get; set; }

        /// <summary>
        /// 排气口压力报警状态
        /// </summary>
        public LeakCheckNGStatus NGStatus4 { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        public int DeviceErrorCode { get; set; }

        /// <summary>
        /// 流路错误代码
        /// </summary>
        public int FlowPathErrorCode { get; set; }

        /// <summary>
        /// 检漏峰值指数
        /// </summary>
        public double LeakRatePeakValue { get; set; }

        /// <summary>
        /// A shallow copy is enough because every member is a value type.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
