using System;

namespace CALDARO.DeviceProtocol.Modbus.LeakCheck
{
    /// <summary>
    /// 检漏异常回调
    /// </summary>
    public delegate void LeakCheckExceptionHandler(Exception ex);

    /// <summary>
    /// 检漏数据回调
    /// </summary>
    public delegate void LeakCheckInfoHandler(LeakCheckInfo info);
}
