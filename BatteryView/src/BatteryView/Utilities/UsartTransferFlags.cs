/*
 * Defines status codes for serial binary transfers and package replies, such as acknowledge, retry
 * and timeout.
 */
namespace BatteryView.Utilities {
    //Dft升级时二进制读写文件一致性确保时的encoding状态；
    public enum BinTransFlag:int {
        Finish,
        EotFail,
        Rtry,
        Timeout,
        Unknown
    };
    public enum PackageTransFlag:int {
        ACK, NAK,CAN, UpdateAgain, BackSystem,UnKnown,PortError
    };
}
