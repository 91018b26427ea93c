/*
 * Names the stages of a control-setting step: ready, three failure states, single and group
 * setting with their follow-ups, refresh, load, default and finish.
 */
namespace BatteryView.ChildWindow
{
    public enum ControlSetStep
    {
        Ready,

        Disconnect,
        Offline,
        Invalid,

        SingleSetting,
        AfterSingleSetting,

        GroupSetting,
        AfterGroupSetting,

        Finished,

        BeforeRefresh,

        AfterRefresh,

        BeforeLoad,
        Load,

        BeforeDefault,
        Default,

        CurrLoad,
        Disconnected,
        GroupSetted
    }
}
