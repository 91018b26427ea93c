/*
 * Names six sub-item attribute kinds, PassType through PostPro, valued 0 to 5.
 */
namespace EquipmentTest.Utilities
{
    public enum SubItemAttrType
    {
        PassType,
        Time,
        Commnad,
        WithCmdVal, 
        PrePro,
        PostPro
    }
}
