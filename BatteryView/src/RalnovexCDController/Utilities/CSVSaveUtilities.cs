/*
 * Writes text lines to a file as CSV rows. CreateFile sets the path and creates or empties the
 * file, OpenFile opens an appending UTF-8 writer, WriteCSVRows adds lines, and CloseFile flushes
 * and releases the writer. The _isStreamOpened flag makes repeated opens and closes do nothing,
 * and turns writes made while closed into no-ops.
 */
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace RalnovexCDController.Utilities
{
    public class CSVSaveUtilities
    {

        /// <summary>
        /// Empty until CreateFile runs, and OpenFile uses it as is, so CreateFile must be called
        /// first.
        /// </summary>
        private string _strFilePath = string.Empty;
        private bool _isStreamOpened = false;
        private FileStream _fs;
        private StreamWriter _sw;

        public void CreateFile(string filePath)
        {
            _strFilePath = filePath;

            //刪除文件                       
            _fs = new FileStream(_strFilePath, FileMode.Create, FileAccess.Write);
            _fs.Close();

        }

        public void OpenFile()
        {
            if (!_isStreamOpened)
            {
                try
                {
                    // Append mode puts new rows after whatever earlier open and close cycles
                    // wrote, so the file can be reopened without losing rows.
                    _fs = new FileStream(_strFilePath, FileMode.Append, FileAccess.Write);
                    _sw = new StreamWriter(_fs, Encoding.UTF8);
                }
                catch
                {
                    _isStreamOpened = false;
                    throw;
                }

                _isStreamOpened = true;

            }        
        }

        public void CloseFile()
        {
            if (_isStreamOpened)
            {

                try
                {
                    _sw.Flush();
                    _sw.Close();
                    _fs.Close();
                }
                catch
                {
                    _isStreamOpened = true;
                    throw;
                }

                _isStreamOpened = false;

            }
        }

        public void WriteCSVRows(string row)
        {
            // Rows sent while closed are dropped without error. The text is written unescaped, so
            // the caller must supply the whole comma-separated line.
            if (_isStreamOpened )
                _sw.WriteLine(row);
        }

        public void ResetCSVStatus()
        {
            // Closes any open writer and stream, so the file can be opened again, and clears the flag.
            CloseFile();
            _isStreamOpened = false;
        }

    }
}
