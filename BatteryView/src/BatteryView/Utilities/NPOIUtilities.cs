using System;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace BatteryView.Utilities
{
    /// <summary>
    /// 用NPOI写xlsx文件：CreateExcel建立文件，OpenExcel打开，WriteExcelRow在页末追加一行，CloseExcel写回文件。
    /// </summary>
    public class NPOIUtilities
    {
        private string _path;
        private IWorkbook _workbook;

        /// <summary>
        /// Creates the file at path with the named sheets (one sheet when none are named); a null
        /// path (no file chosen) creates none, and the calls that follow write nothing.
        /// </summary>
        public void CreateExcel(string path, string[] sheetNames = null)
        {
            _path = path;
            if (path == null)
            {
                return;
            }
            IWorkbook workbook = new XSSFWorkbook();
            foreach (string name in sheetNames ?? new string[] { "Sheet1" })
            {
                workbook.CreateSheet(name);
            }
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(fs);
            }
        }

        /// <summary>
        /// Opens the file made by CreateExcel; a workbook already open stays open.
        /// </summary>
        public void OpenExcel()
        {
            if (_workbook != null || _path == null)
            {
                return;
            }
            using (FileStream fs = new FileStream(_path, FileMode.Open, FileAccess.Read))
            {
                _workbook = new XSSFWorkbook(fs);
            }
        }

        /// <summary>
        /// Appends the values as a row below the last row of the sheet, from startColumn on; a null
        /// row (a unit that gave no data) or no open workbook writes nothing.
        /// </summary>
        public void WriteExcelRow(int sheetIndex, int startColumn, object[] values)
        {
            if (values == null || _workbook == null)
            {
                return;
            }
            ISheet sheet = _workbook.GetSheetAt(sheetIndex);
            IRow row = sheet.CreateRow(sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 1);
            for (int i = 0; i < values.Length; i++)
            {
                ICell cell = row.CreateCell(startColumn + i);
                object val = values[i];
                if (val is double || val is float || val is int || val is long || val is short || val is byte || val is decimal)
                {
                    cell.SetCellValue(Convert.ToDouble(val));
                }
                else
                {
                    cell.SetCellValue(val == null ? string.Empty : val.ToString());
                }
            }
        }

        /// <summary>
        /// Writes the open workbook back to its file and closes it; nothing happens when none is open.
        /// </summary>
        public void CloseExcel()
        {
            if (_workbook == null)
            {
                return;
            }
            using (FileStream fs = new FileStream(_path, FileMode.Create, FileAccess.Write))
            {
                _workbook.Write(fs);
            }
            _workbook.Close();
            _workbook = null;
        }
    }
}
