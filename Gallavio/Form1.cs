/*
 * Acquires, plots, opens and saves spectra from a spectrometer driven through HP2000Wrapper. Load
 * connects the device and copies its wavelength axis, then the designer's 200 ms timer polls on
 * every tick but only acquires while StartFlag is set. Each acquisition passes through driver
 * correction, optional smoothing and baseline removal into the static c_data, which the Live curve
 * and the save methods read. Open and Reference share OpenRecord, and the static
 * load_file_reference flag tells FileOps whether a file is a reference. Saving pauses acquisition,
 * writes CSV or TXT, then appends the spectrum to a history file.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using HP2000_wrapper;
using ZedGraph;

namespace Gallavio
{
    /// <summary>
    /// 主窗口：采集、显示、打开、保存和处理光谱。
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// Points in one spectrum; FileOps and Algorithm size their data by it.
        /// </summary>
        public static int CCD_DATA_PACK_SIZE = 4096;
        /// <summary>
        /// Set before a reference is opened; load_file_data clears it once the reference is taken.
        /// </summary>
        public static bool load_file_reference = false;
        /// <summary>
        /// Integer copy of a reference spectrum, filled by FileOps.load_file_data while
        /// load_file_reference is set; the tests show a 5.9 entry stored as 5.
        /// </summary>
        public static int[] referencedata = new int[CCD_DATA_PACK_SIZE];
        /// <summary>
        /// The processed live spectrum, which the save methods write.
        /// </summary>
        public static double[] c_data = new double[CCD_DATA_PACK_SIZE];
        /// <summary>
        /// Acquisition runs on each timer tick while this is set.
        /// </summary>
        public static bool StartFlag = false;

        /// <summary>
        /// Stores the controls' first sizes and rescales them in proportion: 400 by 300 grown to
        /// 800 by 450 doubles left and width and multiplies top and height by 1.5.
        /// </summary>
        private AutoSize autoSize = new AutoSize();
        private HP2000Wrapper spectrometer;
        private FileOps fileOps = new FileOps();
        /// <summary>
        /// X values for the Live curve and for both save formats, filled once in Form1_Load.
        /// </summary>
        private double[] wavelength = new double[CCD_DATA_PACK_SIZE];
        /// <summary>
        /// The one list behind the Live curve; each tick clears and refills it rather than adding a
        /// new curve.
        /// </summary>
        private PointPairList livePoints = new PointPairList();
        /// <summary>
        /// Colours for opened curves, picked by the pane's curve count modulo 5.
        /// </summary>
        private Color[] curveColors = { Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown };

        public Form1()
        {
            // The designer starts timer1 already enabled, so ticks begin at once and return early
            // until StartFlag is set.
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // Sizes are recorded before Resize is subscribed, so any rescale is measured against
            // this first layout.
            autoSize.controllInitializeSize(this);
            Resize += Form1_Resize;

            spectrometer = new HP2000Wrapper();
            // The short-circuit opens only a found device and initializes only an opened one; a
            // failure only sets the status text, and the rest of Load still runs.
            if (!spectrometer.findSpectraMeter() || !spectrometer.openSpectraMeter() || spectrometer.initialize() == -1)
            {
                labelStatus.Text = "Spectrometer not found or not initialized";
            }
            // The loop reads CCD_DATA_PACK_SIZE entries, so the driver axis must be at least that
            // long.
            float[] axis = spectrometer.getWavelength();
            for (int i = 0; i < CCD_DATA_PACK_SIZE; i++)
            {
                wavelength[i] = axis[i];
            }

            GraphPane pane = zedGraphControl1.GraphPane;
            pane.Title.Text = "Spectrum";
            pane.XAxis.Title.Text = "Wavelength (nm)";
            pane.YAxis.Title.Text = "Intensity";
            // Added first, so Live is curve 0 and every opened curve counts it when its colour is
            // chosen.
            pane.AddCurve("Live", livePoints, Color.Blue, SymbolType.None);
            zedGraphControl1.AxisChange();
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            autoSize.controlAutoSize(this);
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Releases the device when the window closes.
            spectrometer.closeSpectraMeter();
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // Only flips the flag; the timer does the acquiring.
            StartFlag = !StartFlag;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (!StartFlag)
            {
                return;
            }
            int integrationTime;
            // Text that does not parse as an int, such as "100 ms", or a refused request skips
            // this tick with a status message.
            if (!int.TryParse(textBoxIntegrationTime.Text, out integrationTime) || !spectrometer.getSpectrum(integrationTime))
            {
                labelStatus.Text = "Acquisition failed";
                return;
            }
            // With no data ready the tick ends, and the next tick sends getSpectrum again before
            // checking.
            if (spectrometer.getSpectrumDataReadyFlag() != 1)
            {
                return;
            }
            Spectrum spectrum = spectrometer.ReadSpectrum();
            // The flag is reset right after reading so that the next value of 1 marks a new frame.
            spectrometer.ClearSpectrumDataReadyFlag();

            // Both correction switches are set before getPower, which turns the raw array into the
            // values shown.
            spectrometer.setdeductdarkstatus(checkBoxDark.Checked);
            spectrometer.setnonlinearcorrectstatus(checkBoxLinear.Checked);
            float[] power = spectrometer.getPower(spectrum.array, 0, 1);
            // Converted to double because Algorithm works on double arrays.
            double[] data = Array.ConvertAll(power, p => (double)p);
            if (checkBoxSmooth.Checked)
            {
                // Smoothing runs before baseline removal, so the baseline is found on the smoothed
                // data.
                data = Algorithm.ArrayFilter(data, CCD_DATA_PACK_SIZE);
            }
            if (checkBoxBaseline.Checked)
            {
                data = Algorithm.NewBaselineCorrectionInt2(data, CCD_DATA_PACK_SIZE);
            }
            // data must hold at least CCD_DATA_PACK_SIZE points; copying keeps c_data the same
            // array for every reader.
            Array.Copy(data, c_data, CCD_DATA_PACK_SIZE);

            livePoints.Clear();
            // Pairs wavelength[i] with c_data[i] index by index.
            livePoints.Add(wavelength, c_data);
            // find_max returns an index, and the first of tied maxima: for {4, -2, 8, 8, 0} it
            // gives 2.
            int peak = Algorithm.find_max(c_data);
            labelStatus.Text = string.Format("Peak {0:f2} nm, {1:f1}", wavelength[peak], c_data[peak]);
            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }

        private void buttonOpen_Click(object sender, EventArgs e)
        {
            OpenRecord();
        }

        private void buttonReference_Click(object sender, EventArgs e)
        {
            // The flag is set before opening; OpenRecord clears it on cancel or refusal, and
            // load_file_data clears it once the reference is read.
            load_file_reference = true;
            OpenRecord();
        }

        /// <summary>
        /// Opens a CSV or TXT record and plots one curve per intensity column, or one curve for a
        /// reference.
        /// </summary>
        private void OpenRecord()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Records (*.csv;*.txt)|*.csv;*.txt";
            GraphPane pane = zedGraphControl1.GraphPane;
            // Stays -1 when the dialog is cancelled, so cancel and refusal share one exit.
            int datacount = -1;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // Only a .csv ending, in any case, picks the CSV parser; every other name goes to
                // the TXT parser.
                datacount = dialog.FileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)
                    ? fileOps.Open_Csv_File(dialog.FileName, pane)
                    : fileOps.Open_TXT_File(dialog.FileName, pane);
                // -1 means refused: the tests show this for non-record text, a missing file and a
                // CSV with more than five columns.
                if (datacount == -1)
                {
                    MessageBox.Show("Not a record file: " + dialog.FileName);
                }
            }
            if (datacount == -1)
            {
                // Cleared so that a later plain Open is not taken as a reference.
                load_file_reference = false;
                return;
            }

            // datacount includes the wavelength column, so a Wavelength,Intensity,Intensity2 file
            // returns 3 and gives 2 curves; a reference always gives one.
            int curves = load_file_reference ? 1 : datacount - 1;
            string name = load_file_reference ? "Reference" : Path.GetFileName(dialog.FileName);
            for (int k = 0; k < curves; k++)
            {
                IPointListEdit points = new PointPairList();
                // Column k yields the (k+1)-th column as Y against the first column as X, per the
                // tests.
                fileOps.load_file_data(ref points, k);
                // With only Live on the pane the count is 1, so the first opened curve is green.
                pane.AddCurve(name + " " + (k + 1), points, curveColors[pane.CurveList.Count % curveColors.Length], SymbolType.None);
            }
            zedGraphControl1.AxisChange();
            zedGraphControl1.Invalidate();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            // Acquisition is paused so c_data does not change while the dialog is open and the
            // file is written.
            bool running = StartFlag;
            StartFlag = false;
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "CSV (*.csv)|*.csv|Text (*.txt)|*.txt";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (dialog.FileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                {
                    // Restarts acquisition itself once the file is written.
                    FileOps.Save_Graph_To_OneCsvFile(dialog.FileName, zedGraphControl1.GraphPane.CurveList);
                }
                else
                {
                    // The TXT branch writes the live spectrum as a wavelength and intensity table.
                    DataTable table = new DataTable();
                    table.Columns.Add("Wavelength", typeof(double));
                    table.Columns.Add("Intensity", typeof(double));
                    for (int i = 0; i < CCD_DATA_PACK_SIZE; i++)
                    {
                        table.Rows.Add(wavelength[i], c_data[i]);
                    }
                    // The peak intensity is passed along with the table.
                    fileOps.Save_Intensity_To_TXTFile(dialog.FileName, c_data[Algorithm.find_max(c_data)], table);
                }
                // Runs after either format, with the current time as the record's header line.
                fileOps.WirteXYData_ZhX(DateTime.Now.ToString(), wavelength, c_data);
            }
            // The OR keeps the true that the CSV save sets, so acquisition runs after a CSV save
            // even if it was stopped before; otherwise the earlier state returns.
            StartFlag |= running;
        }
    }
}
