/*
 * Holds the packet number and counters for an update, plus a check-type label.
 */
namespace Ralnovex.Battery
{
    public class UpdateInfo
    {
        public const string CheckType = "Sum Check";
        public int pktNum, count, totalcount;
    }
}
