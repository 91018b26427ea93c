/*
 * Names the stages of an update sequence, from Start through Complete.
 */
namespace Ralnovex.Battery
{
    public enum UpdateStep
    {
        Start,

        ErrorRetry,

        BacktoSystem,

        EEPRClr,

        Reset,

        WriteBarCode,

        WriteNoBarCode,

        Disconnect,

        Complete,
    }
}
