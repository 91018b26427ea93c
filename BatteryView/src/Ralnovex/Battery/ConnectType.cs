/*
 * Two connection kinds; FirstConnect is zero, so it is the default value.
 */
namespace Ralnovex.Battery
{
    #region Connect Type
    public enum ConnectType
    {
        FirstConnect = 0,
        PostUpdateConnect,
    }
    #endregion
}
