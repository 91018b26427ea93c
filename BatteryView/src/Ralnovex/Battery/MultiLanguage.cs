/*
 * Supplies user-interface and status text in one of LanguageCount languages from two in-memory
 * tables. The static constructor fills both tables. Each key maps to an array holding the English
 * text at index 0 and the Chinese text at index 1. GetName and GetTemprName pick an element by
 * casting the Language value to int. GetName reads the general table of status names, messages,
 * window and column captions and numbered sensor error keys, while GetTemprName reads only the
 * five temperature states. Both return a fixed message for null or empty input and a per-language
 * unknown-string text for a missing key.
 */
using System;
using System.Collections.Generic;

namespace Ralnovex.Battery
{
    static public class MultiLanguage
    {
        /// <summary>
        /// General text table: each key maps to a per-language array that is LanguageCount long,
        /// with the English string first.
        /// </summary>
        private static Dictionary<string, string[]> _batDictName;
        /// <summary>
        /// Kept as a separate table, so its "Normal", "High" and "Low" can carry text different
        /// from the same keys in _batDictName; the two tables share no entries.
        /// </summary>
        private static Dictionary<string, string[]> _batTemprDictName;
        /// <summary>
        /// Number of strings each value array must hold; it also sizes the placeholder arrays in
        /// the getters. Any (int)language value outside 0 to LanguageCount - 1 would index past the
        /// arrays and throw IndexOutOfRangeException.
        /// </summary>
        public const int LanguageCount = 2;

        /// <summary>
        /// Runs once, before first use. Add throws ArgumentException on a repeated key, which would
        /// fail type initialization, so every key added below must be unique within its own
        /// dictionary.
        /// </summary>
        static MultiLanguage()
        {
            _batDictName = new Dictionary<string, string[]>();
            _batTemprDictName = new Dictionary<string, string[]>();

            _batDictName.Add("Cell Voltage Normal",   new string[] { "Cell Voltage Normal",   "电芯电压正常" });
            _batDictName.Add("Cell Voltage OV",       new string[] { "Cell Voltage OV",       "电芯电压过压" });
            _batDictName.Add("Cell Voltage High",     new string[] { "Cell Voltage High",     "电芯电压高压" });
            _batDictName.Add("Cell Voltage Low",      new string[] { "Cell Voltage Low",      "电芯电压低压" });
            _batDictName.Add("Cell Voltage UV",       new string[] { "Cell Voltage UV",       "电芯电压欠压" });
            _batDictName.Add("Cell Voltage Sleep",    new string[] { "Cell Voltage Sleep",    "电芯电压关机" });
            _batDictName.Add("Cell Temperature Normal",  new string[] { "Cell Temperature Normal", "电芯温度正常" });
            _batDictName.Add("Cell Temperature OT",      new string[] { "Cell Temperature OT",     "电芯温度过温" });
            _batDictName.Add("Cell Temperature High",    new string[] { "Cell Temperature High",   "电芯温度高温" });
            _batDictName.Add("Cell Temperature Low",     new string[] { "Cell Temperature Low",    "电芯温度低温" });
            _batDictName.Add("Cell Temperature UT",      new string[] { "Cell Temperature UT",     "电芯温度欠温" });
            _batDictName.Add("Idle",        new string[] { "Idle",        "搁置" });
            _batDictName.Add("Charge",      new string[] { "Charge",      "充电" });
            _batDictName.Add("Dischg",      new string[] { "Dischg",      "放电" });
            _batDictName.Add("SysError",    new string[] { "SysError",    "系统错误" });
            _batDictName.Add("SC",          new string[] { "SC",          "短路" });
            _batDictName.Add("SOH Normal",      new string[] { "SOH Normal",   "SOH 正常" });
            _batDictName.Add("SOH Abnormal",    new string[] { "SOH Abnormal", "SOH 异常" });
            _batDictName.Add("Module Voltage Normal", new string[] { "Module Voltage Normal", "电池组电压正常" });
            _batDictName.Add("Module Voltage OV", new string[] { "Module Voltage OV", "电池组电压过压" });
            _batDictName.Add("Module Voltage High", new string[] { "Module Voltage High", "电池组电压高压" });
            _batDictName.Add("Module Voltage Low", new string[] { "Module Voltage Low", "电池组电压低压" });
            _batDictName.Add("Module Voltage UV", new string[] { "Module Voltage UV", "电池组电压欠压" });
            _batDictName.Add("Module Voltage Sleep", new string[] { "Module Voltage Sleep", "电池组电压关机" });
            _batDictName.Add("Module Current Normal", new string[] { "Module Current Normal", "电池组电流正常" });
            _batDictName.Add("Module Current SC", new string[] { "Module Current SC", "电池组短路" });
            _batDictName.Add("Module Current COC", new string[] { "Module Current COC", "电池组充电过流" });
            _batDictName.Add("Module Current COC2", new string[] { "Module Current COC2", "电池组充电二级过流" });
            _batDictName.Add("Module Current COCAlm", new string[] { "Module Current COCAlm", "电池组充电过流告警" });
            _batDictName.Add("Module Current DOC", new string[] { "Module Current DOC", "电池组放电过流" });
            _batDictName.Add("Module Current DOC2", new string[] { "Module Current DOC2", "电池组放电二级过流" });
            _batDictName.Add("Module Current DOCAlm", new string[] { "Module Current DOCAlm", "电池组放电过流告警" });
            _batDictName.Add("Module Temperature Normal", new string[] { "Module Temperature Normal",  "电池组温度正常" });
            _batDictName.Add("Module Temperature OT", new string[] { "Module Temperature OT",  "电池组温度过温" });
            _batDictName.Add("Module Temperature High", new string[] { "Module Temperature High",  "电池组温度高温" });
            _batDictName.Add("Module Temperature Low", new string[] { "Module Temperature Low",  "电池组温度低温" });
            _batDictName.Add("Module Temperature UT", new string[] { "Module Temperature UT",  "电池组芯温度欠温" });
            // These three keys are lowercase while their English values are capitalized. The
            // default comparer is case-sensitive, so GetName(lang, "Cell") misses and returns the
            // unknown-string text.
            _batDictName.Add("cell", new string[] { "Cell",  "电芯" });
            _batDictName.Add("tempr", new string[] { "Temperature",  "温度" });
            _batDictName.Add("module", new string[] { "Module",  "电池模组" });
            _batDictName.Add("Normal",        new string[] { "Normal",    "正常" });
            _batDictName.Add("Abnormal",      new string[] { "Abnormal",  "异常" });
            _batDictName.Add("OV",   new string[] { "OV",   "过压保护" });
            _batDictName.Add("High", new string[] { "High", "高压告警" });
            _batDictName.Add("Low",  new string[] { "Low",  "低压告警" });
            _batDictName.Add("UV",   new string[] { "UV",   "欠压保护" });
            _batDictName.Add("Sleep",new string[] { "Sleep","关机电压" });
            _batDictName.Add("DOC",  new string[] { "DOC",  "放电过流保护" });
            _batDictName.Add("DOCAlm",  new string[] { "DOCAlm",  "放电过流告警" });
            // From here on, keys are short tokens and values are whole sentences, so callers pass
            // the token (e.g. "connecting"), never the English text.
            _batDictName.Add("connecting",    new string[] { "Connecting to battery management system...", "正在连接到电池组管理系统...." });
            _batDictName.Add("connected",     new string[] { "Connected to battery management system.",    "已连接到电池组管理系统." });
            _batDictName.Add("disconnected",  new string[] { "Disconnected from battery mangement system.","已断开与电池组管理系统的连接." });
            _batDictName.Add("timeout",       new string[] { "Timeout.",  "超时." });
            _batDictName.Add("ready", new string[] { "Ready.", "就绪." });
            _batDictName.Add("busy",  new string[] { "System is busy,please try it later.", "系统忙，请稍后再试." });
            _batDictName.Add("info", new string[] { "Information", "消息" });
            _batDictName.Add("warn", new string[] { "Warn",  "告警" });
            _batDictName.Add("quit", new string[] { "Are you sure to quit?", "是否确定退出？" });
            _batDictName.Add("disconnect", new string[] { "Battery Module is disconnected", "设备未连接" });
            _batDictName.Add("offline", new string[] { "The selected module is offline", "所选电池组单元未在线" });
            _batDictName.Add("validinput", new string[] { "Please input valid value", "请输入合法的值" });
            _batDictName.Add("outrange",   new string[] { "The input value is out of range",   "输入值超出范围" });
            _batDictName.Add("ctrlwndname", new string[] { "Control Setting Window", "控制量设置窗口" });
            _batDictName.Add("functionname", new string[] { "Function Name", "功能名称" });
            _batDictName.Add("enablestate",  new string[] { "Enable/Disable",  "使能状态" });
            _batDictName.Add("dvlist_nodetip", new string[] { "Click to update module information.", "单击节点更新电池模组信息." });
            _batDictName.Add("paramwndname", new string[] { "Parameter Setting Window", "参数设置窗口" });
            _batDictName.Add("paramname", new string[] { "Parameter Name", "参数名称" });
            _batDictName.Add("currentval", new string[] { "Current Value", "当前值" });
            _batDictName.Add("setval", new string[] { "Setting Value", "设置值" });
            _batDictName.Add("param_refreshtip", new string[] { "Click to refresh parameter list.", "单击刷新参数列表" });
            _batDictName.Add("param_defaulttip", new string[] { "Click to default parameter value.", "单击恢复默认参数." });
            _batDictName.Add("param_savetip", new string[] { "Click to save parameter value in Battery Module.", "单击保存参数以使得系统重启后仍然有效." });
            _batDictName.Add("param_rangetip", new string[] { "Select parameter range.", "选择参数设置范围" });
            _batDictName.Add("param_defaultrangetip", new string[] { "Use default parameter range.", "使用默认参数设置值范围" });
            _batDictName.Add("param_pylonrangetip", new string[] { "Use Ralnovex parameter range.", "使用Pylon参数设置值范围" });
            _batDictName.Add("param_defaultrange", new string[] { "Default parameter range.", "默认参数限值范围" });
            _batDictName.Add("param_pylonrange", new string[] { "Ralnovex parameter range.", "Pylon参数限值范围" });
            _batDictName.Add("index", new string[] { "Index", "序号" });
            _batDictName.Add("setall", new string[] { "Set All", "设置所有" });
            _batDictName.Add("setbutton", new string[] { "Set Button", "设置按钮" });
            _batDictName.Add("setprogress", new string[] { "Setting Progress", "设置进度" });
            _batDictName.Add("settime", new string[] { "Time", "设置时间" });
            _batDictName.Add("note", new string[] { "Note", "说明" });
            _batDictName.Add("set", new string[] { "Set", "设置" });
            _batDictName.Add("moduleunit", new string[] { "Battery Module", "电池组单元" });
            _batDictName.Add("historydatasaved", new string[] { "History data is saved", "历史数据已保存" });

            // Only these five states exist in the temperature table; "Unknown" is not here, so
            // GetTemprName returns the unknown-string text for it.
            _batTemprDictName.Add("Normal",    new string[] { "Normal",    "正常"     });
            _batTemprDictName.Add("High",      new string[] { "High",      "高温告警" });
            _batTemprDictName.Add("Low",       new string[] { "Low",       "低温告警" });
            _batTemprDictName.Add("UT",        new string[] { "UT",        "欠温保护" });
            _batTemprDictName.Add("OT",        new string[] { "OT",        "过温保护" });

            // Both language strings end in a space, so any text concatenated after them stays
            // separated.
            _batDictName.Add("RS485setPass", new string[] { "The baudrate of RS485 is configurated to ",        "波特率配置成功,波特率已配置为 " });
            _batDictName.Add("RS485setFail", new string[] { "Fail to configurate RS485 Port baudrate.", "波特率配置失败." });

            // Sensor error keys are "SE" plus an unpadded number from 1 to 12; "SE01" would not
            // match.
            _batDictName.Add("SE1", new string[] { "Input RV",                  "输入反接" });
            _batDictName.Add("SE2", new string[] { "Input DCOV",                "输入过压" });
            _batDictName.Add("SE3", new string[] { "Hareware Version Error",    "硬件版本错误" });
            _batDictName.Add("SE4", new string[] { "BMIC Error",                "BMIC 错误" });
            _batDictName.Add("SE5", new string[] { "HIB Error",                 "HIB 错误" });
            _batDictName.Add("SE6", new string[] { "Tempr Sensor Fail",         "温度传感器失效" });
            _batDictName.Add("SE7", new string[] { "Volt Sensor Fail",          "电压传感器失效" });
            _batDictName.Add("SE8", new string[] { "I2C Error",                 "I2C错误" });
            _batDictName.Add("SE9", new string[] { "CAN Addr Allocation Fail",  "CAN分配地址错误" });
            _batDictName.Add("SE10", new string[] { "Internal Communication Fail", "内部通讯错误" });
            _batDictName.Add("SE11", new string[] { "CHG MOS Fail",             "充电MOS失效" });
            _batDictName.Add("SE12", new string[] { "DSG MOS Fail",             "放电MOS失效" });
        }

        /// <summary>
        /// Looks up str in the general table and returns the element at (int)language; e.g. key
        /// "ready" finds { "Ready.", ... }, and index 0 returns "Ready.". Null or empty input
        /// returns early, before the lookup, since TryGetValue throws on a null key.
        /// </summary>
        static public string GetName(Language language, string str)
        {
            // This message is the same whichever language is requested.
            if (string.IsNullOrEmpty(str)) return "input string is Null";
            string[] result = new string[LanguageCount];
            // On a hit, result is replaced by the stored array, so the array allocated just above
            // is discarded. On a miss, result becomes null and is reassigned below.
            if (_batDictName.TryGetValue(str, out result)) return result[(int)language];
            // The fallback array keeps the table's order, English first, so the same index picks
            // the matching language.
            result = new string[] { "Unknown input string", "未知字符串" };
            return  result[(int)language];
        }

        /// <summary>
        /// Follows the same steps as GetName but searches only the temperature table, so general
        /// keys such as "ready" return the unknown-string text here.
        /// </summary>
        static public string GetTemprName(Language language, string str)
        {
            if (string.IsNullOrEmpty(str)) return "input string is Null";

            string[] result = new string[LanguageCount];
            if (_batTemprDictName.TryGetValue(str, out result)) return result[(int)language];
            result = new string[] { "Unknown input string", "未知字符串" };
            return result[(int)language];
        }
    }
}
