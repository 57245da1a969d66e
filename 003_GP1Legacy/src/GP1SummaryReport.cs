using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ObdaLin;
using PluginInterface;
using ttr = Dormelia.SensorDevice;

namespace GP1Legacy
{
    /// <summary>
    /// Plugin viewer "Summary": the device identity, the configuration and a digest of the records,
    /// laid out as report pages by ReportMaker and shown in a page viewer. It is the view that
    /// prints. The constructor only builds the empty control; pages are made in UpdateView.
    /// </summary>
    public class GP1SummaryReport : UserControl, IViewer
    {
        private const string gformat = "{0:0.00}g";
        private const string tempformat = "{0:0.0}°C";

        public GP1SummaryReport()
        {
            InitializeComponent();
        }

        #region IViewer Members

        private IHost mHost = null;

        public string ViewerName
        {
            get { return "GP1LegacySummaryReport"; }
        }

        public IHost ViewerHost
        {
            get { return mHost; }
            set { mHost = value; }
        }

        private ToolStripItem mViewerMenu = null;

        public ToolStripItem GetViewerMenu()
        {
            return mViewerMenu;
        }

        private List<ToolStripItem> mViewerToolBar = null;

        public List<ToolStripItem> GetViewerToolBar()
        {
            return mViewerToolBar;
        }

        public Control ViewerControl
        {
            get { return this; }
        }

        public bool SupportPrint
        {
            get { return true; }
        }

        /// <summary>
        /// Prints the report pages on the default printer, or shows them in a print preview.
        /// </summary>
        public bool PrintView(bool preview)
        {
            return pageView.PrintView(preview);
        }

        #endregion

        /// <summary>
        /// Returns false without changing the view when the data is incomplete or has no records;
        /// returns true once the pages are made.
        /// </summary>
        public bool UpdateView(GP1EpochData DataFile)
        {
            if (DataFile == null || DataFile.DeviceConfig == null || DataFile.DeviceCaps == null || DataFile.DeviceID == null || DataFile.DeviceNotes == null ||
                DataFile.RecordData == null || DataFile.RecordNotes == null || DataFile.RecordData.Count != DataFile.RecordNotes.Length)
            {
                MessagePopup.Show((IWin32Window)null, "Could not display summary: missing data");
                return false;
            }
            if (DataFile.RecordData.Count == 0) return false;

            List<Metafile> old = pageView.pages;
            pageView.pages = MakeReport(DataFile);
            foreach (Metafile mf in old) mf.Dispose();
            pageView.Invalidate(true);
            return true;
        }

        private List<Metafile> MakeReport(GP1EpochData DataFile)
        {
            Font titleFont = new Font("Times", 56, FontStyle.Bold, GraphicsUnit.Pixel);
            Font textFont = new Font("Times", 40, FontStyle.Regular, GraphicsUnit.Pixel);
            Font tableFont = new Font("Times", 34, FontStyle.Regular, GraphicsUnit.Pixel);
            ReportMaker report = new ReportMaker(this);
            List<ttr.EpochDataRecord> records = DataFile.RecordData;

            report.header1 = "GP1 Summary Report";
            report.header2 = string.Format("{0} - {1} Mode", DataFile.DeviceConfig.Notes, DataFile.ModeString(DataFile.DeviceConfig.Mode));
            report.StartReport();

            AddBlock(report, DataFile.IdentifyToCSV(DataFile.DeviceID, DataFile.DeviceCaps), titleFont, textFont);
            AddBlock(report, DataFile.DeviceConfigToCSV(DataFile.DeviceConfig, DataFile.DeviceCaps, DataFile.DeviceNotes), titleFont, textFont);

            // Highest, lowest and mean of each measured value over the valid records.
            string[] cols = { "", "X+", "X-", "X Average", "Y+", "Y-", "Y Average", "Z+", "Z-", "Z Average", "VM Max", "VM Average", "Temperature" };
            double[] high = new double[12], low = new double[12], sum = new double[12];
            int valid = 0, alerts = 0, buttons = 0;
            foreach (ttr.EpochDataRecord r in records)
            {
                if (!r.valid) continue;
                double[] v = { r.X_Max, r.X_Min, r.X_Average, r.Y_Max, r.Y_Min, r.Y_Average, r.Z_Max, r.Z_Min, r.Z_Average, r.VM_Max, r.VM_Average, r.Temperature };
                for (int i = 0; i < v.Length; i++)
                {
                    high[i] = valid == 0 ? v[i] : Math.Max(high[i], v[i]);
                    low[i] = valid == 0 ? v[i] : Math.Min(low[i], v[i]);
                    sum[i] += v[i];
                }
                valid++;
                if (r.Alerts.AlertsSetMask(ttr.AlertFlags.ALERT_RECORD)) alerts++;
                if (r.Alerts.Button) buttons++;
            }

            AddBlock(report, string.Format("Records\nRecord Count,{0}\nFirst Record,{1}\nLast Record,{2}\nInvalid Records,{3}\nRecords with Alerts,{4}\nButton Presses,{5}\n",
                                           records.Count, records[0].TimeStamp.ToString("MM/dd/yyyy HH:mm:ss"), records[records.Count - 1].TimeStamp.ToString("MM/dd/yyyy HH:mm:ss"),
                                           records.Count - valid, alerts, buttons), titleFont, textFont);
            if (valid > 0)
            {
                List<string> data = new List<string>();
                string[] names = { "Highest", "Lowest", "Average" };
                for (int row = 0; row < 3; row++)
                {
                    data.Add(names[row]);
                    for (int i = 0; i < 12; i++)
                    {
                        double value = row == 0 ? high[i] : row == 1 ? low[i] : sum[i] / valid;
                        data.Add(string.Format(i == 11 ? tempformat : gformat, value));
                    }
                }
                float[] widths = new float[13];
                widths[0] = 300;
                for (int i = 1; i < 13; i++) widths[i] = 175;
                report.AddTable(cols, widths, tableFont, Pens.Black, Brushes.Black, new int[] { -1 }, data.ToArray(), 10, ReportMaker.BORDER_ALL);
                report.AddSpace(60);
            }

            // The notes the user wrote on records.
            List<string> notes = new List<string>();
            for (int i = 0; i < records.Count; i++)
            {
                if (string.IsNullOrEmpty(DataFile.RecordNotes[i])) continue;
                notes.Add((i + 1).ToString());
                notes.Add(records[i].TimeStamp.ToString("MM/dd/yyyy HH:mm:ss"));
                notes.Add(DataFile.RecordNotes[i]);
            }
            if (notes.Count > 0)
            {
                report.AddTextCenter("Record Notes", titleFont, Brushes.Black);
                report.AddSpace(20);
                report.AddTable(new string[] { "Record", "Date and Time", "Note" }, new float[] { 250, 450, 1700 }, tableFont, Pens.Black, Brushes.Black,
                                new int[] { 0, 0, -1 }, notes.ToArray(), 10, ReportMaker.BORDER_ALL);
            }

            return report.EndReport(DateTime.UtcNow);
        }

        /// <summary>
        /// Lays out one of the document's CSV blocks: a title line, then one "key,value" line per
        /// item, where the further commas of a value (date,time or value,unit) become spaces.
        /// </summary>
        private void AddBlock(ReportMaker report, string csv, Font titleFont, Font textFont)
        {
            string[] lines = csv.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            report.AddTextCenter(lines[0], titleFont, Brushes.Black);
            report.AddSpace(20);
            for (int i = 1; i < lines.Length; i++)
            {
                string[] kv = lines[i].Split(new char[] { ',' }, 2);
                report.AddText(kv[0], kv.Length > 1 ? kv[1].Replace(",", " ").Trim() : "", textFont, Brushes.Black, null, 300, 700, 1400);
            }
            report.AddSpace(60);
        }

        #region Component Designer generated code

        private emfview pageView;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pageView = new emfview();
            this.SuspendLayout();
            // 
            // pageView
            // 
            this.pageView.Dock = DockStyle.Fill;
            this.pageView.Location = new Point(0, 0);
            this.pageView.Name = "pageView";
            this.pageView.Size = new Size(967, 567);
            this.pageView.TabIndex = 0;
            // 
            // GP1SummaryReport
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pageView);
            this.Name = "GP1SummaryReport";
            this.Size = new Size(967, 567);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
