using System.ComponentModel.DataAnnotations;

namespace CALDARO.Database.Model {
    /// <summary>
    /// EF stores Protocol, Parity and StopBit as integer values, so inserting or reordering
    /// DeviceProtocol members changes what existing rows mean. Parity and StopBit take their values
    /// from System.IO.Ports.
    /// </summary>
    public class DeviceConfiguration {
        /// <summary>
        /// Database-generated identity key, so new rows leave it at zero.
        /// </summary>
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        [Required]
        [MaxLength(20)]
        public string DeviceName { get; set; }

        /// <summary>
        /// 设备通讯协议
        /// </summary>
        [Required]
        public DeviceProtocol Protocol { get; set; }

        /// <summary>
        /// 串口号
        /// </summary>
        [Required]
        [MaxLength(20)]
        public string SerialPortNo { get; set; }

        /// <summary>
        /// 波特率
        /// </summary>
        [Required]
        public int BaudRate { get; set; }

        /// <summary>
        /// 数据位
        /// </summary>
        [Required]
        public int DataBit { get; set; }

        /// <summary>
        /// 奇偶校验
        /// </summary>
        [Required]
        public System.IO.Ports.Parity Parity { get; set; }

        /// <summary>
        /// 停止位
        /// </summary>
        [Required]
        public System.IO.Ports.StopBits StopBit { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [Required]
        public bool Enable { get; set; }


        /// <summary>
        /// 最后更新时间
        /// </summary>
        public long LastUpdateTime {  get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime {  get; set; }
    }

    /// <summary>
    /// 设备通讯方式
    /// </summary>
    public enum DeviceProtocol {
        /// <summary>
        /// Modbus 协议
        /// </summary>
        Modbus,
        /// <summary>
        /// ASCII 协议
        /// </summary>
        ASCII
    }
}
