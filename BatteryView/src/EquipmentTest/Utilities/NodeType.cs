/*
 * Names three node kinds, DeviceName, TestItem and SubTestItem, in that order.
 */
namespace EquipmentTest.Utilities
{
    public enum NodeType
    {
        DeviceName,
        TestItem,
        SubTestItem
    }
}
