/*
 * Lists nine pass kinds, among them TimoutPass, TimeoutFail, Rst, Calc and NoCommand.
 */
namespace EquipmentTest.Utilities
{
    public enum PassType
    {
        Pass,
        Complete,
        TimoutPass,
        TimeoutFail,
        None,
        Rst,
        Fail,
        Calc,
        NoCommand
    }
}
