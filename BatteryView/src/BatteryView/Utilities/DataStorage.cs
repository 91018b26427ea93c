using System.IO;
using System.Text;

namespace BatteryView.Utilities
{
    /// <summary>
    /// 保存文本数据：把设备的应答追加到文本文件。
    /// </summary>
    public class DataStorage
    {
        /// <summary>
        /// Appends text to the file at path, creating the file when it is not there;
        /// no path (a plain history fetch sets none) writes nothing.
        /// </summary>
        public void SaveTextData(string text, string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            File.AppendAllText(path, text, Encoding.UTF8);
        }
    }
}
