/*
 * Two callback signatures that take a string buffer; the second also returns an object through an
 * out argument.
 */
namespace BatteryView.Utilities
{
    public delegate void CmdFinishHandle(string buffer);
    public delegate void CmdFinishHandleCallback(string buffer, out object arg);
}
