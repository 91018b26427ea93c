/*
 * Three target kinds numbered 0 to 2, with CMU_3 first and BMU last.
 */
namespace Ralnovex.Battery
{
    public enum TargetType
    {
        CMU_3 = 0,
        CMU_2,
        BMU,
    }
}
