/*
 * Lists the outcomes of sending one command on the port, success or one failure kind.
 */
namespace BatteryView.RalnovexPort
{
    public enum SendResult
    {
        Send_Success,

        Send_WaitPatternTimeout,          //返回值不匹配
        Send_NullDelegate,                //无调用匹配模式
        Send_ResolveError,                //返回值解析出错
        Send_PortError                    //串口发送失败
    }
}
