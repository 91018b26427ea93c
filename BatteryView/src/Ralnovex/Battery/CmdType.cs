/*
 * Command kinds numbered 0 to 5; RegularCmd is zero, so it is the enum's default value.
 */
namespace Ralnovex.Battery
{
    #region Command Type
    //BMS Command Executation Type 
    public enum CmdType
    {
        //Default 
        RegularCmd = 0,

        Info = 1,
        ConectCmd = 2,
        ConsoleCmd = 3,
        HistoryDataCmd = 4,

        
        Reset = 5,
    }    
    #endregion
}
