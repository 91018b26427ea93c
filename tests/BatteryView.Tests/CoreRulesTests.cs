/*
 * Checks the layers the jobs rely on: the XML config reader, the language table, the test item
 * rules, the data field copy, the run log and the xlsx and CSV writers. Each test makes its own
 * temporary file or folder. Several classes under test keep static state: the MultiLanguages
 * table, SubTestItem.PareItemName and AppLogUtilites.DefaultDir. Only DefaultDir is restored after
 * use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BatteryView.Utilities;
using EquipmentTest.Utilities;
using NPOI.XSSF.UserModel;
using Xunit;
using XmlUtilities;
using Xml = XmlUtilities.XmlUtilities;

namespace BatteryView.Tests
{
    /// <summary>
    /// The rules of the core layers that every job rests on: reading a config file, the language
    /// table, writing an xlsx log.
    /// </summary>
    public class CoreRulesTests
    {
        [Fact]
        public void XmlUtilities_ReadsTheFirstNodeItsChildrenAndAttributes()
        {
            string path = Path.GetTempFileName();
            // The second Pwr element and its Other item are there to show that a lookup by name
            // answers from the first matching element only, so only Volt and Curr are expected.
            File.WriteAllText(path, "<Config><Pwr><Item Name='Volt' Regex='\\d+'/><Item Name='Curr'/></Pwr>"
                + "<Pwr><Item Name='Other'/></Pwr><Ctrl Kind='a'/></Config>");
            Xml.LoadXmlFile(path);

            List<Dictionary<string, string>> items = new List<Dictionary<string, string>>();
            Xml.GetNodesAttrInfos("Pwr", "Item", ref items);
            Assert.Equal(new[] { "Volt", "Curr" }, items.ConvertAll(d => d["Name"]));

            List<string> names = new List<string>();
            // The root has three children (Pwr, Pwr, Ctrl), yet the expected list names Pwr once,
            // so repeated names are listed only once.
            Xml.GetElementNodesName(1, ref names);
            Assert.Equal(new[] { "Pwr", "Ctrl" }, names);

            Dictionary<string, string> ctrl = new Dictionary<string, string>();
            Xml.GetNodesAttrInfos("Ctrl", ref ctrl);
            string val;
            Assert.True(ctrl.CheckAttriVal("Kind", out val));
            Assert.Equal("a", val);
            // With false as the third argument, a missing attribute is expected to give false and
            // leave val empty, not to throw.
            Assert.False(ctrl.CheckAttriVal("Missing", out val, false));
            Assert.Equal(string.Empty, val);

            // ThrowsAny also accepts subclasses, so a FileNotFoundException for the missing file
            // passes.
            Assert.ThrowsAny<IOException>(() => Xml.LoadXmlFile(path + ".missing"));
        }

        [Fact]
        public void LanguageTable_AnswersInTheChosenLanguageAndMarksUnknownKeys()
        {
            // The instance is discarded; the constructor is called only so that the static
            // GetItemName calls below find the table loaded.
            new MultiLanguages();
            Assert.Equal("Connect", MultiLanguages.GetItemName(Language.EN, "menu_connect"));
            Assert.Equal("连接", MultiLanguages.GetItemName(Language.CHS, "menu_connect"));
            // An unknown key is expected to give a marker text that holds the key, not an
            // exception.
            Assert.Equal("Unknown input string:no_such_key", MultiLanguages.GetItemName(Language.EN, "no_such_key"));
        }

        /// <summary>The control pane's test items: a description needs a text in each language, and
        /// a cell voltage answer without its difference fails the test.</summary>
        [Fact]
        public void TestItems_NeedADescriptionPerLanguage_AndFailACellVoltAnswerWithoutItsDiff()
        {
            // Assert.Throws matches the exception type exactly, so the constructor must throw a
            // plain Exception and not a subclass.
            Assert.Throws<Exception>(() => new TestItem("Cells#电芯", "Cell voltages"));
            // PareItemName is static. It names the item whose rule GetResult is expected to apply,
            // and it stays set for the rest of the process.
            SubTestItem.PareItemName = "电池电压采样测试";
            TestItem item = null;
            // Three answers are tried with the same closing prompt: with no Diff line the result
            // is false, with "Diff: --" it is false, and only with a numeric "Diff: 8" is it true.
            Assert.False(SubTestItem.GetResult(PassType.Calc, "tvolt\r\nralnovex>", null, ref item));
            Assert.False(SubTestItem.GetResult(PassType.Calc, "tvolt\r\nDiff: --\r\nralnovex>", null, ref item));
            Assert.True(SubTestItem.GetResult(PassType.Calc, "tvolt\r\nDiff: 8\r\nralnovex>", null, ref item));
        }

        [Fact]
        public void DataFieldInfo_KeepsTheGivenColumnName_AndCopiesAFieldWithoutLanguageTexts()
        {
            // The column name given to the constructor must survive Copy. A field built from an
            // attribute map holding only Name must copy without texts for the other languages.
            Assert.Equal("TotalCount", new DataFieldInfo(DataType.TOLCOUNT, "TotalCount", false).Copy().ColName);
            Assert.Equal("Volt", new DataFieldInfo(new Dictionary<string, string> { { "Name", "Volt" } }).Copy().Name);
        }

        /// <summary>The run log goes to a log folder the program has to create, and keeps every
        /// entry that several threads log at once.</summary>
        [Fact]
        public void AppLog_WritesIntoANewFolder_AndQueuesEveryEntryOfConcurrentWriters()
        {
            // The folder gets a new GUID name so that it surely does not exist yet, and the log
            // has to create it.
            string folder = Path.Combine(Path.GetTempPath(), "bvlog" + System.Guid.NewGuid().ToString("N"));
            string defaultDir = AppLogUtilites.DefaultDir;
            AppLogUtilites.DefaultDir = folder;
            try
            {
                AppLogUtilites.Create();
                AppLogUtilites.LogUtilities.SaveLog("started");
                // The file does not appear at once, so the test polls up to 100 times at 100 ms,
                // about 10 s in all, and stops as soon as the folder holds a file.
                for (int i = 0; i < 100 && !(Directory.Exists(folder) && Directory.GetFiles(folder).Length > 0); i++) System.Threading.Thread.Sleep(100);
                Assert.Single(Directory.GetFiles(folder));
                AppLogUtilites.LogUtilities.QuitLog();
            }
            finally
            {
                // DefaultDir is static, so restoring it in finally keeps the temporary folder from
                // leaking into other tests even when an assert fails.
                AppLogUtilites.DefaultDir = defaultDir;
            }

            // A log whose file cannot be opened keeps its entries queued.
            LogUtilities log = new LogUtilities(Path.Combine(folder, "missing", "log.txt"));
            // Four threads each log 20000 entries, so 4 × 20000 = 80000 queued entries are
            // expected; an entry lost to a race between writers shows up as a lower count.
            System.Threading.Thread[] writers = new System.Threading.Thread[4];
            for (int t = 0; t < writers.Length; t++)
            {
                writers[t] = new System.Threading.Thread(() => { for (int i = 0; i < 20000; i++) log.SavepureLog("entry"); });
                writers[t].Start();
            }
            foreach (System.Threading.Thread writer in writers) writer.Join();
            // The private queue is read through reflection, so this line breaks if the field
            // _bufferQueue is renamed or its type changes.
            Queue<string> queue = (Queue<string>)typeof(LogUtilities).GetField("_bufferQueue", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(log);
            Assert.Equal(80000, queue.Count);
            // This removes the folder the first part had the log create, together with its file.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NpoiUtilities_AppendsRowsToTheNamedSheetAcrossOpenAndClose()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            NPOIUtilities npoi = new NPOIUtilities();
            // The sheet index 1 used below is the second name, "Module Scan data"; the first sheet
            // is expected to stay without rows.
            npoi.CreateExcel(path, new[] { "Module Information", "Module Scan data" });
            npoi.OpenExcel();
            npoi.WriteExcelRow(1, 0, new object[] { "time", "volt" });
            npoi.CloseExcel();
            npoi.OpenExcel();
            // Both writes pass the same arguments, yet the rows are expected at 0 and 1, so a
            // write after reopening the workbook goes below the rows already there.
            npoi.WriteExcelRow(1, 0, new object[] { "12:00", 52.1 });
            npoi.CloseExcel();

            using (FileStream fs = File.OpenRead(path))
            {
                XSSFWorkbook wb = new XSSFWorkbook(fs);
                Assert.Equal("Module Scan data", wb.GetSheetAt(1).SheetName);
                Assert.Equal("volt", wb.GetSheetAt(1).GetRow(0).GetCell(1).StringCellValue);
                // The double 52.1 is expected to be stored as a numeric cell, not as text.
                Assert.Equal(52.1, wb.GetSheetAt(1).GetRow(1).GetCell(1).NumericCellValue);
                Assert.Equal(0, wb.GetSheetAt(0).PhysicalNumberOfRows);
            }
        }

        [Fact]
        public void CsvSave_ResetClosesTheFileSoItOpensAgainAndKeepsItsRows()
        {
            string path = Path.GetTempFileName();
            RalnovexCDController.Utilities.CSVSaveUtilities csv = new RalnovexCDController.Utilities.CSVSaveUtilities();
            csv.CreateFile(path);
            csv.OpenFile();
            csv.WriteCSVRows("a,1");
            csv.ResetCSVStatus();
            // After the reset, OpenFile must succeed again and must not empty the file, because
            // both the "a,1" and the "b,2" lines are expected.
            csv.OpenFile();
            csv.WriteCSVRows("b,2");
            csv.CloseFile();
            Assert.Equal(new[] { "a,1", "b,2" }, File.ReadAllLines(path));
        }
    }
}
