using System.ComponentModel;

namespace CALDARO.DeviceProtocol.Modbus.LeakCheck
{
    /// <summary>
    /// 检漏设备状态
    /// </summary>
    public enum LeakCheckDeviceStatus : int
    {
        /// <summary>
        /// 启动
        /// </summary>
        [Description("启动")]
        Start = 30,//0x1e

        /// <summary>
        /// 待机
        /// </summary>
        [Description("待机")]
        Standby = 31,

        /// <summary>
        /// 抽真空
        /// </summary>
        [Description("抽真空")]
        Vacuuming = 32,//0x20

        /// <summary>
        /// 检漏
        /// </summary>
        [Description("检漏")]
        LeakChecking = 33,//0x21

        /// <summary>
        /// 真空标定
        /// </summary>
        [Description("真空标定")]
        VacuumCalibrating = 35,//0x23

        /// <summary>
        /// 吸枪标定
        /// </summary>
        [Description("吸枪标定")]
        SuctiongunCalibrating = 36,//0x24

        /// <summary>
        /// 警告
        /// </summary>
        [Description("报警")]
        Warning = 40//0x28
    }

    /// <summary>
    /// 检漏模式
    /// </summary>
    public enum LeakCheckMode : int
    {
        /// <summary>
        /// 真空模式
        /// </summary>
        [Description("真空模式")]
        Vacuum = 0,

        /// <summary>
        /// 吸枪模式
        /// </summary>
        [Description("吸枪模式")]
        SuctionGun = 1
    }

    /// <summary>
    /// 漏气量单位
    /// </summary>
    public enum LeakRateUnit : int
    {
        /// <summary>
        /// pa·m³/s
        /// </summary>
        [Description("pa·m³/s")]
        Pa = 0,

        /// <summary>
        /// mbar·l/s
        /// </summary>
        [Description("mbar·l/s")]
        Mbar = 1,

        /// <summary>
        /// atm·cc/s
        /// </summary>
        [Description("atm·cc/s")]
        Atm = 2,

        /// <summary>
        /// ppm
        /// </summary>
        [Description("ppm")]
        Ppm = 3,

        /// <summary>
        /// torr·l/s
        /// </summary>
        [Description("torr·l/s")]
        Torr = 4
    }

    /// <summary>
    /// 压力单位
    /// </summary>
    public enum VacuumDegreeUnit : int
    {
        /// <summary>
        /// mbar
        /// </summary>
        [Description("mbar")]
        MBar = 0,

        /// <summary>
        /// pa
        /// </summary>
        [Description("pa")]
        Pa = 1,

        /// <summary>
        /// atm
        /// </summary>
        [Description("atm")]
        Atm = 2,

        /// <summary>
        /// torr
        /// </summary>
        [Description("torr")]
        Torr = 3,
    }

    /// <summary>
    /// 标准漏气口类型
    /// </summary>
    public enum MarkLeakageType : int
    {
        /// <summary>
        /// 外置不带开关
        /// </summary>
        [Description("外置不带开关")]
        External = 0,

        /// <summary>
        /// 内置
        /// </summary>
        [Description("内置")]
        Internal = 1,

        /// <summary>
        /// 外置带开关
        /// </summary>
        [Description("外置带开关")]
        ExternalWithSwitch = 2,
    }

    /// <summary>
    /// 漏气报警状态
    /// </summary>
    public enum LeakCheckNGStatus : int
    {
        /// <summary>
        /// 未报警
        /// </summary>
        [Description("未报警")]
        NoAlarm = 0,

        /// <summary>
        /// 报警中
        /// </summary>
        [Description("报警中")]
        InAlarm = 1,
    }

    /// <summary>
    /// 检漏设备声音大小
    /// </summary>
    public enum LeakCheckDeviceVolume : int
    {
        /// <summary>
        /// 静音
        /// </summary>
        [Description("静音")]
        Quiet = 0,

        /// <summary>
        /// 小
        /// </summary>
        [Description("小")]
        Small = 1,

        /// <summary>
        /// 中
        /// </summary>
        [Description("中")]
        Medium = 2,

        /// <summary>
        /// 大
        /// </summary>
        [Description("大")]
        Big = 3,
    }
}

namespace CALDARO.DeviceProtocol.Modbus
{
    /// <summary>
    /// 检漏设备调零状态
    /// </summary>
    public enum LeakCheckDeviceZeroSetStatus : int
    {
        /// <summary>
        /// 未调零
        /// </summary>
        [Description("未调零")]
        NotZeroed = 0,

        /// <summary>
        /// 调零中
        /// </summary>
        [Description("调零中")]
        Zeroing = 1,
    }
}
