/*
 * Value type pairing a flag with an integer count array; in a default instance the array is null.
 */
namespace Ralnovex.Battery
{
    public struct CellSoh
    {
        public bool IsUnNormal;
        public int[] SohCount;
    }
}
