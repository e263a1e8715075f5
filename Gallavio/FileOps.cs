/*
 * Loads recorded spectra from CSV or tab-separated text into static buffers, plots them into
 * ZedGraph point lists, and writes graph data, history records and data tables to disk. Either
 * open method fills filexwavelen with x values and the rows of filedata with y columns, sets the
 * shared pointcount, and returns the column count or -1. load_file_data must run after an open,
 * because it plots from those same static buffers. The buffers and pointcount are static, so every
 * instance sees the last file opened by any instance. The save methods do not touch the buffers;
 * they take their data from Form1 fields, arrays passed in or a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO; //文件流
using System.Data; //Datatable
using System.Windows.Forms;
using ZedGraph;
using System.Text.RegularExpressions; //正则式
using ElencySolutions.CsvHelper;
using System.Collections.Specialized; //添加键值对

namespace Gallavio
{
    /// <summary>
    /// 操作记录数据文件类
    /// 包括文件的读取
    /// </summary>
    class FileOps
    {
        /// <summary>
        /// Used only by Save_Graph_To_OneCsvFile as the number of values to write. It is separate
        /// from Form1.CCD_DATA_PACK_SIZE, and each save whose first curve has points overwrites it,
        /// so that length carries over to later saves.
        /// </summary>
        private static int CCD_DATA_PACK_SIZE = 4096;

        /// <summary>
        /// Row r holds y column r+1 of the file, since column 0 is x, so point i of that column is
        /// filedata[r, i]. Rows and points that a new file does not fill keep values from earlier
        /// opens.
        /// </summary>
        private static double[,] filedata = new double[10, Form1.CCD_DATA_PACK_SIZE];
        /// <summary>
        /// X value from the first column of each point, shared by all rows of filedata.
        /// </summary>
        private static double[] filexwavelen = new double[Form1.CCD_DATA_PACK_SIZE];
        public static string historypath = "History.txt";
        /// <summary>
        /// Set by Open_Csv_File to the field count of the ninth record, even when that count is
        /// rejected. Both open methods declare a local of the same name, and the local is what they
        /// return.
        /// </summary>
        private int datacount;
        /// <summary>
        /// 打开一个CSV格式的记录文件
        /// </summary>
        /// <param name="FilePath">文件的完整路径名</param>
        /// <param name="myPane">Zedgraph控键的myPane</param>
        /// <returns></returns>
        public int Open_Csv_File(string FilePath, GraphPane myPane)
        {
            int datacount = 0;
            try
            {
                using (CsvReader reader = new CsvReader(FilePath, System.Text.Encoding.Default))
                {
                    List<List<string>> storelist = new List<List<string>>();
                    //读取文件中的的头信息
                    reader.ReadNextRecord();
                    List<string> melist = reader.Fields;

                    // The first seven records are skipped without checks. The eighth must hold
                    // exactly two fields, or the file is rejected with -1 before any data is read.
                    reader.ReadNextRecord();
                    melist = reader.Fields;
                    reader.ReadNextRecord();
                    melist = reader.Fields;
                    reader.ReadNextRecord();
                    melist = reader.Fields;
                    reader.ReadNextRecord();
                    melist = reader.Fields;
                    reader.ReadNextRecord();
                    melist = reader.Fields;
                    reader.ReadNextRecord();
                    melist = reader.Fields;
                    reader.ReadNextRecord();
                    melist = reader.Fields;  //标志位
                    if (melist.Count != 2)
                    {
                        return -1;
                    }

                    // The ninth record is not stored as data; only its field count is kept, taken
                    // as x plus the y columns. For example, a record "wavelength,a,b" gives 3, so
                    // rows 0 and 1 of filedata are filled from columns 1 and 2. More than 5 fields
                    // returns -1.
                    reader.ReadNextRecord();
                    melist = reader.Fields;
                    this.datacount = melist.Count; //数据的种类
                    if (this.datacount > 5)
                    {
                        return -1;

                    }
                    else
                    {
                        datacount = this.datacount;
                    }
                    // Every remaining record becomes a data point. A non-numeric field, or a
                    // record with fewer fields than the ninth, throws, and the catch turns that
                    // into -1.
                    while (reader.ReadNextRecord())
                    {
                        storelist.Add(reader.Fields);
                    }
                    // Sets how many points load_file_data plots, as Open_TXT_File does.
                    pointcount = Math.Min(storelist.Count, Form1.CCD_DATA_PACK_SIZE);
                    // Points beyond Form1.CCD_DATA_PACK_SIZE are dropped instead of overflowing
                    // the buffers. pointcount is set just above, before any parsing, so it is
                    // already updated if a later parse fails.
                    if (storelist.Count >= Form1.CCD_DATA_PACK_SIZE)
                    {
                        for (int j = 0; j < Form1.CCD_DATA_PACK_SIZE; j++)
                        {

                            filedata[0, j] = Double.Parse(storelist[j][1]);
                            filexwavelen[j] = Double.Parse(storelist[j][0]);
                        }
                    }
                    else
                    {
                        for (int j = 0; j < storelist.Count; j++)
                        {
                            filedata[0, j] = Double.Parse(storelist[j][1]);
                            filexwavelen[j] = Double.Parse(storelist[j][0]);
                        }
                    }
                    // Row 0 was loaded above, so this loop fills rows 1 to datacount-2 from
                    // columns 2 to datacount-1; with datacount 2 it does not run. filexwavelen is
                    // parsed again, to the same values, on each pass.
                    for (int num = 1; num < (this.datacount - 1); num++)
                    {
                        if (storelist.Count >= Form1.CCD_DATA_PACK_SIZE)
                        {
                            for (int j = 0; j < Form1.CCD_DATA_PACK_SIZE; j++)
                            {

                                filedata[num, j] = Double.Parse(storelist[j][1 + num]);
                                filexwavelen[j] = Double.Parse(storelist[j][0]);
                            }
                        }
                        else
                        {
                            for (int j = 0; j < storelist.Count; j++)
                            {
                                filedata[num, j] = Double.Parse(storelist[j][1 + num]);
                                filexwavelen[j] = Double.Parse(storelist[j][0]);
                            }
                        }
                    }
                }


            }
            catch
            {
                // Any exception while reading or parsing ends here as -1; the using block has
                // already disposed the reader by this point.
                datacount = -1;
            }
            return datacount;

        }
        /// <summary>
        /// 打开一个TXT格式的记录文件
        /// </summary>
        /// <param name="FilePath">文件的完整路径名</param>
        /// <param name="myPane">Zedgraph控键的myPane</param>
        /// <returns></returns>
        public int Open_TXT_File(string FilePath, GraphPane myPane)
        {
            int datacount = 0;
            // One point per line read, so every line of the file, including any header text, is
            // treated as a data point.
            int pointindex = 0;
            FileStream fs = null;
            try
            {
                fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
                StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);//直接读取文件
                string value = ""; //存储读到一行
                string[] values;
                int srcount = 0; //sr的计数器
                int count = 0;  //小计数
                // A line that is empty or holds only tabs splits to no fields, so values[0] below
                // throws and the whole open returns -1.
                while ((value = sr.ReadLine()) != null)
                {
                    ////按tab进行分割
                    values = value.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Empty fields, such as those from a leading, trailing or doubled tab, are
                        // dropped by the split, so the count and the indexes below agree.
                        if (values[i] != "")
                        {
                            //去除空字符串
                            count = count + 1;
                        }
                    }
                    srcount = count;
                    count = 0;
                    // srcount fields mean x plus srcount-1 y columns, stored in rows 0 to
                    // srcount-2. For example, "500.1\t12\t13" gives 3, so filedata[0,i] is 12 and
                    // filedata[1,i] is 13. A line with one field, or more than eleven, stores no y
                    // values and leaves that point's rows as they were, but its x value is still
                    // read.
                    switch (srcount)
                    {

                        case 2:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            break;
                        case 3:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            filedata[1, pointindex] = Double.Parse(values[2]);
                            break;
                        case 4:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            filedata[1, pointindex] = Double.Parse(values[2]);
                            filedata[2, pointindex] = Double.Parse(values[3]);
                            break;
                        case 5:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            filedata[1, pointindex] = Double.Parse(values[2]);
                            filedata[2, pointindex] = Double.Parse(values[3]);
                            filedata[3, pointindex] = Double.Parse(values[4]);
                            break;
                        case 6:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            filedata[1, pointindex] = Double.Parse(values[2]);
                            filedata[2, pointindex] = Double.Parse(values[3]);
                            filedata[3, pointindex] = Double.Parse(values[4]);
                            filedata[4, pointindex] = Double.Parse(values[5]);
                            break;
                        case 7:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            filedata[1, pointindex] = Double.Parse(values[2]);
                            filedata[2, pointindex] = Double.Parse(values[3]);
                            filedata[3, pointindex] = Double.Parse(values[4]);
                            filedata[4, pointindex] = Double.Parse(values[5]);
                            filedata[5, pointindex] = Double.Parse(values[6]);
                            break;
                        case 8:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            filedata[1, pointindex] = Double.Parse(values[2]);
                            filedata[2, pointindex] = Double.Parse(values[3]);
                            filedata[3, pointindex] = Double.Parse(values[4]);
                            filedata[4, pointindex] = Double.Parse(values[5]);
                            filedata[5, pointindex] = Double.Parse(values[6]);
                            filedata[6, pointindex] = Double.Parse(values[7]);
                            break;
                        case 9:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            filedata[1, pointindex] = Double.Parse(values[2]);
                            filedata[2, pointindex] = Double.Parse(values[3]);
                            filedata[3, pointindex] = Double.Parse(values[4]);
                            filedata[4, pointindex] = Double.Parse(values[5]);
                            filedata[5, pointindex] = Double.Parse(values[6]);
                            filedata[6, pointindex] = Double.Parse(values[7]);
                            filedata[7, pointindex] = Double.Parse(values[8]);
                            break;
                        case 10:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            filedata[1, pointindex] = Double.Parse(values[2]);
                            filedata[2, pointindex] = Double.Parse(values[3]);
                            filedata[3, pointindex] = Double.Parse(values[4]);
                            filedata[4, pointindex] = Double.Parse(values[5]);
                            filedata[5, pointindex] = Double.Parse(values[6]);
                            filedata[6, pointindex] = Double.Parse(values[7]);
                            filedata[7, pointindex] = Double.Parse(values[8]);
                            filedata[8, pointindex] = Double.Parse(values[9]);
                            break;
                        case 11:
                            filedata[0, pointindex] = Double.Parse(values[1]);
                            filedata[1, pointindex] = Double.Parse(values[2]);
                            filedata[2, pointindex] = Double.Parse(values[3]);
                            filedata[3, pointindex] = Double.Parse(values[4]);
                            filedata[4, pointindex] = Double.Parse(values[5]);
                            filedata[5, pointindex] = Double.Parse(values[6]);
                            filedata[6, pointindex] = Double.Parse(values[7]);
                            filedata[7, pointindex] = Double.Parse(values[8]);
                            filedata[8, pointindex] = Double.Parse(values[9]);
                            filedata[9, pointindex] = Double.Parse(values[10]);
                            break;
                    }
                    // Double.Parse without a format provider uses the current culture, so the
                    // file's decimal separator must match the system settings.
                    filexwavelen[pointindex] = Double.Parse(values[0]);
                    pointindex++;
                    pointcount = pointindex;

                }
                // The returned count comes from the last line only; other lines are not checked
                // against it. An empty file returns 0 and leaves pointcount as the previous open
                // set it.
                datacount = srcount;
                pointindex = 0;

                //关闭打开的文件流
                sr.Close();
                // More than 4096 lines overflow the buffers. The exception is caught as -1, and
                // the file is closed there.
                fs.Close();
            }
            catch
            {
                // Closing fs releases the file even though the reader wrapped around it is not
                // closed here.
                if (fs != null)
                {
                    fs.Close();
                }
                datacount = -1;
            }
            return datacount;

        }
       
        /// <summary>
        /// Number of points set by the most recent open and plotted by the normal path of
        /// load_file_data. It is static, so all instances share it.
        /// </summary>
        public static int pointcount;
        /// <summary>
        /// 从文件中读取数据载入到Zedgraph中
        /// </summary>
        /// <param name="point"> Point信息，一般用myCurve.points.Add方式加入数据</param>
        /// <param name="k">那一列数据 </param>

        public void load_file_data(ref IPointListEdit point, int k)
        {
            //////////加载入reference数据
            if (Form1.load_file_reference)
            {
                // The flag is cleared first, so the reference is loaded once each time
                // Form1.load_file_reference is set, and later calls take the normal path.
                Form1.load_file_reference = false;
                // This path copies and plots the full buffer length rather than pointcount, so
                // entries past the last file's points keep earlier or zero values. The int cast
                // truncates, for example 12.7 becomes 12.
                for (int i = 0; i < Form1.CCD_DATA_PACK_SIZE; i++)
                {
                    //////将photodiode数据填充
                    Form1.referencedata[i] = (int)filedata[0, i];
                }
                /////添加到oknum_data图上
                for (int i = 0; i < Form1.CCD_DATA_PACK_SIZE; i++)
                {

                    // k is ignored here; the reference is always row 0, the first y column.
                    point.Add(filexwavelen[i], filedata[0, i]);
                }


            }
            else
            {
                // The normal path plots column k over the pointcount points of the last open. k
                // must be below 10.
                for (int i = 0; i < pointcount; i++)
                {

                    point.Add(filexwavelen[i], filedata[k, i]);
                }
            }
        }
        /// <summary>
        /// 保存CSV实验数据
        /// </summary>
        /// <param name="filename"> 写入的文件名</param>
        /// <param name="list"> 曲线列表</param>
        public static void Save_Graph_To_OneCsvFile(string filename, CurveList list)
        {
            string valueline = "";
            // The file is opened in append mode, so each call adds one line to any existing file.
            StreamWriter sw = new StreamWriter(filename, true, System.Text.Encoding.Default);

            // list[0] must exist. Only the first curve's point count is used, and the values
            // written come from Form1.c_data, not from the curves.
            if (list[0].Points.Count > 0)
            {
                CCD_DATA_PACK_SIZE = list[0].Points.Count;
            }

            // Each value is followed by a comma, so the line ends with one; three values give
            // "1.0000,2.5000,3.0000,". Form1.c_data must hold at least this many values.
            for (int i = 0; i < CCD_DATA_PACK_SIZE; i++)
            {
                valueline = valueline + Form1.c_data[i].ToString("f4") + ',';
            }

            sw.WriteLine(valueline);
            sw.Close();

            Form1.StartFlag = true;//save完毕后重新启动
        }

        public void WirteXYData_ZhX(string time, double[] xdata, double[] ydata)
        {
            // values[1] and values[2] start as null; C# concatenation treats null as an empty
            // string, so each line builds up from nothing.
            string[] values = new string[3];
            values[0] = time;
            // historypath is relative, so the file is placed in the process's current directory.
            // Each call appends a three-line record: the time, the x values to two decimals and
            // the y values to four, with a tab after every value. Both arrays need at least
            // Form1.CCD_DATA_PACK_SIZE elements.
            StreamWriter sw = new StreamWriter(historypath, true, System.Text.Encoding.Default);
            sw.WriteLine(values[0]);
            for (int i = 0; i < Form1.CCD_DATA_PACK_SIZE; i++)
            {
                values[1] = values[1] + xdata[i].ToString("f2") + '\t';
                values[2] = values[2] + ydata[i].ToString("f4") + '\t';
            }
            sw.WriteLine(values[1]);
            sw.WriteLine(values[2]);
            sw.Close();
        }

        /// <summary>
        /// 保存实验数据TXT
        /// </summary>
        /// <param name="filename"> 写入的文件名</param>
        /// <param name="DT"> 写入的数据表</param>
        public void Save_Intensity_To_TXTFile(string filename, double intesity, DataTable DT)
        {
            // FileMode.Create replaces any existing file. No header row is written, only each
            // row's values joined by commas in column order.
            FileStream aFile = new FileStream(filename, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(aFile, System.Text.Encoding.Default);
            //通过DataRow对象，设置某行记录

            string valueline = "";
            // An empty table gives an empty file.
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                valueline = "";
                for (int j = 0; j < DT.Columns.Count; j++)
                {
                    //避免出现多一个逗号的情况！！！原因是这里加入的分格，因此换行的时候不能再有‘，’
                    valueline += DT.Rows[i][j].ToString();
                    if (j < DT.Columns.Count - 1)
                    {
                        valueline += ",";
                    }
                }
                sw.WriteLine(valueline);
            }

            sw.Close();
            aFile.Close();

        }

        /// <summary>
        /// Construction sets nothing; an instance carries only datacount, while the buffers and
        /// pointcount are static.
        /// </summary>
        public FileOps()
        {
        }
    }

}
