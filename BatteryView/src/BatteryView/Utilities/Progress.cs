/*
 * Names progress stages: start, pause, finish and a sub-item finishing.
 */
using System;

namespace BatteryView.Utilities
{
    public enum Progress
    {
        Start,
        Pause,
        Finish,
        SubItemFinished
    }

}
