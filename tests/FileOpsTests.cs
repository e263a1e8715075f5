/*
 * Drives FileOps the way Form1 does, with records written to a random temporary folder for each
 * test instance. Each test opens a file with Open_Csv_File or Open_TXT_File and then reads columns
 * through load_file_data, so the parsed data lives in the FileOps instance between the two calls.
 * Saves are checked through the written files and the shared statics. Dispose restores every
 * static the tests touch in Form1 and FileOps and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gallavio;
using Xunit;
using ZedGraph;

namespace Tests
{
    /// <summary>
    /// FileOps as Form1 calls it: open a record, then plot its columns with load_file_data.
    /// </summary>
    public class FileOpsTests : IDisposable
    {
        /// <summary>
        /// Shared by the open and plot calls within one test.
        /// </summary>
        private readonly FileOps fileOps = new FileOps();
        private readonly GraphPane pane = new GraphPane();
        /// <summary>
        /// A new random folder for each test, so files from different tests never collide.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            // These statics are shared by all tests; without the reset one test's pack size,
            // reference flag or history path would leak into the next.
            Form1.CCD_DATA_PACK_SIZE = 4096;
            Form1.load_file_reference = false;
            Form1.StartFlag = false;
            FileOps.historypath = "History.txt";
            Directory.Delete(folder, true);
        }

        private string Write(string name, IEnumerable<string> lines)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        /// <summary>
        /// A CSV record: eight header lines, the last of them a two-field flag line, then the
        /// column header and one row per point.
        /// </summary>
        private string CsvRecord(string header, int rows)
        {
            // Data column c of row i holds c * 10 + i and the first column 200 + i, so row 0 of a
            // three-column file is 200,10,20.
            List<string> lines = new List<string> { "Record", "Device,HP2000", "Date,2026-12-14", "Time,12:00", "Integration,100000", "Average,1", "Unit,count", "Flag,1", header };
            int columns = header.Split(',').Length;
            for (int i = 0; i < rows; i++)
            {
                lines.Add(string.Join(",", Enumerable.Range(0, columns).Select(c => c == 0 ? 200 + i : c * 10 + i)));
            }
            return Write("record.csv", lines);
        }

        private string TxtRecord(int rows)
        {
            // Three tab-separated columns; row 0 is 300, 5.9 and 50.
            return Write("record.txt", Enumerable.Range(0, rows).Select(i => (300 + i) + "\t" + (5 + i) + ".9\t" + (50 + i)));
        }

        private PointPairList Plot(int column)
        {
            IPointListEdit points = new PointPairList();
            // Passed by ref through IPointListEdit, as Form1 does.
            fileOps.load_file_data(ref points, column);
            return (PointPairList)points;
        }

        [Fact]
        public void OpenTxtRecord()
        {
            // The count includes the wavelength column; Plot(1) pairs column 0 as X with column 2
            // as Y.
            Assert.Equal(3, fileOps.Open_TXT_File(TxtRecord(3), pane));
            PointPairList second = Plot(1);
            Assert.Equal(new double[] { 300, 301, 302 }, second.Select(p => p.X));
            Assert.Equal(new double[] { 50, 51, 52 }, second.Select(p => p.Y));
        }

        [Fact]
        public void OpenCsvRecord()
        {
            Assert.Equal(3, fileOps.Open_Csv_File(CsvRecord("Wavelength,Intensity,Intensity2", 4), pane));
            // Plot(0) takes Y from column 1.
            Assert.Equal(new double[] { 10, 11, 12, 13 }, Plot(0).Select(p => p.Y));
            PointPairList second = Plot(1);
            Assert.Equal(new double[] { 200, 201, 202, 203 }, second.Select(p => p.X));
            Assert.Equal(new double[] { 20, 21, 22, 23 }, second.Select(p => p.Y));
        }

        [Fact]
        public void LoadReference()
        {
            Form1.load_file_reference = true;
            fileOps.Open_TXT_File(TxtRecord(3), pane);
            PointPairList reference = Plot(0);
            // Reading the reference clears the flag and stores column 1 truncated to ints.
            Assert.False(Form1.load_file_reference);
            Assert.Equal(new[] { 5, 6, 7 }, Form1.referencedata.Take(3));
            // The reference curve has the full pack size of points although the file has three
            // rows.
            Assert.Equal(Form1.CCD_DATA_PACK_SIZE, reference.Count);
        }

        [Fact]
        public void NotARecord_Refused()
        {
            string text = Write("notes.txt", new[] { "These are notes, not a record." });
            Assert.Equal(-1, fileOps.Open_TXT_File(text, pane));
            Assert.Equal(-1, fileOps.Open_Csv_File(text, pane));
            // A missing file also yields -1 rather than an exception.
            Assert.Equal(-1, fileOps.Open_Csv_File(Path.Combine(folder, "missing.csv"), pane));
        }

        [Fact]
        public void CsvRecordWithMoreThanFiveColumns_Refused()
        {
            // Six columns exceed the limit of five.
            Assert.Equal(-1, fileOps.Open_Csv_File(CsvRecord("W,A,B,C,D,E", 2), pane));
        }

        [Fact]
        public void OpenCsv_PlotsItsOwnPointCount_CappedAtPackSize()
        {
            fileOps.Open_TXT_File(TxtRecord(3), pane);
            fileOps.Open_Csv_File(CsvRecord("Wavelength,Intensity", 5), pane);
            // The count follows this CSV's five rows, not the three rows of the TXT file opened
            // before it.
            Assert.Equal(5, Plot(0).Count);

            Form1.CCD_DATA_PACK_SIZE = 4;
            fileOps.Open_Csv_File(CsvRecord("Wavelength,Intensity", 5), pane);
            // With the pack size at 4 the same file gives only four points.
            Assert.Equal(4, Plot(0).Count);
        }

        [Fact]
        public void SaveCsv_WritesTheLiveSpectrumAndRestarts()
        {
            string path = Path.Combine(folder, "saved.csv");
            Form1.c_data[0] = 1.5;
            Form1.c_data[1] = 2;
            CurveList curves = new CurveList();
            curves.Add(new LineItem("Live", new double[] { 400, 401 }, new double[] { 0, 0 }, Color.Blue, SymbolType.None));
            FileOps.Save_Graph_To_OneCsvFile(path, curves);
            // The values come from Form1.c_data, not from the curve's zeros; only two appear,
            // matching the curve's two points, written with four decimals and a trailing comma.
            Assert.Equal(new[] { "1.5000,2.0000," }, File.ReadAllLines(path));
            // The CSV save itself restarts acquisition.
            Assert.True(Form1.StartFlag);
        }

        [Fact]
        public void SaveTxt_WritesTheTable()
        {
            string path = Path.Combine(folder, "saved.txt");
            DataTable table = new DataTable();
            table.Columns.Add("Wavelength", typeof(double));
            table.Columns.Add("Intensity", typeof(double));
            table.Rows.Add(400.5, 10);
            table.Rows.Add(401, 12.25);
            fileOps.Save_Intensity_To_TXTFile(path, 12.25, table);
            // Rows are comma-joined with default number formatting and no header line.
            Assert.Equal(new[] { "400.5,10", "401,12.25" }, File.ReadAllLines(path));
        }

        [Fact]
        public void History_AppendsARecordPerSave()
        {
            FileOps.historypath = Path.Combine(folder, "History.txt");
            // A pack size of 2 limits each history line to two values.
            Form1.CCD_DATA_PACK_SIZE = 2;
            fileOps.WirteXYData_ZhX("first", new double[] { 400, 400.5 }, new double[] { 1, 2.5 });
            fileOps.WirteXYData_ZhX("second", new double[] { 400, 400.5 }, new double[] { 3, 4 });
            // Each save appends three lines: the label, wavelengths with two decimals and
            // intensities with four, all tab-terminated.
            Assert.Equal(new[] { "first", "400.00\t400.50\t", "1.0000\t2.5000\t", "second", "400.00\t400.50\t", "3.0000\t4.0000\t" },
                File.ReadAllLines(FileOps.historypath));
        }

        [Fact]
        public void AutoSize_RescalesControlsInProportion()
        {
            using (Form form = new Form())
            {
                form.Size = new Size(400, 300);
                Button button = new Button { Left = 10, Top = 20, Width = 100, Height = 30 };
                form.Controls.Add(button);
                AutoSize autoSize = new AutoSize();
                autoSize.controllInitializeSize(form);
                form.Size = new Size(800, 450);
                autoSize.controlAutoSize(form);
                // Width 400 to 800 doubles left and width, 10 to 20 and 100 to 200; height 300 to
                // 450 scales top and height by 1.5, 20 to 30 and 30 to 45.
                Assert.Equal(new Rectangle(20, 30, 200, 45), button.Bounds);
            }
        }
    }
}
