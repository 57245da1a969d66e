using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using PluginInterface;
using ObdaLin;

namespace Valdevia
{
    /// <summary>
    /// The Summary tab: the document's configuration summary laid out as report pages by
    /// ReportMaker, shown in an emfview, and printed or previewed from the same pages.
    /// </summary>
    public class GP1SummaryReport : UserControl, IViewer
    {
        private IHost mHost = null;
        private ToolStripItem mViewerMenu = null;
        private List<ToolStripItem> mViewerToolBar = null;
        private emfview emfSummary;

        public GP1SummaryReport()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.emfSummary = new ObdaLin.emfview();
            this.SuspendLayout();
            this.emfSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emfSummary.Name = "emfSummary";
            this.emfSummary.TabIndex = 0;
            this.Controls.Add(this.emfSummary);
            this.Name = "GP1SummaryReport";
            this.Size = new System.Drawing.Size(995, 645);
            this.ResumeLayout(false);
        }

        #region IViewer Members

        public string ViewerName
        {
            get { return "GP1SummaryReport"; }
        }

        public IHost ViewerHost
        {
            get { return mHost; }
            set { mHost = value; }
        }

        public ToolStripItem GetViewerMenu()
        {
            return mViewerMenu;
        }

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
            return emfSummary.PrintView(preview);
        }

        /// <summary>
        /// Builds the report pages from the document. Like the data and event views it returns
        /// false with a message on missing data, and false silently when there are no records.
        /// </summary>
        public bool UpdateView(GP1EpochData DataFile)
        {
            // DeviceConfigToCSV reads all of these, and the first and last record.
            if ((DataFile == null) || (DataFile.DeviceConfig == null) || (DataFile.DeviceID == null) ||
                (DataFile.DeviceCaps == null) || (DataFile.DeviceInitTime == null) || (DataFile.DeviceAlerts == null) ||
                (DataFile.RecordData == null) || !DataFile.DeviceConfig.Data_Enable ||
                (DataFile.DeviceConfig.Event_Enable && (DataFile.EventData == null)))
            {
                MessagePopup.Show(null, "Could not display summary: missing data");
                return false;
            }
            if (DataFile.RecordData.Count == 0)
                return false;

            List<Metafile> pages = MakeReport(DataFile);
            foreach (Metafile mf in emfSummary.pages)
                mf.Dispose();
            emfSummary.pages = pages;
            emfSummary.Invalidate(true);
            return true;
        }

        #endregion

        /// <summary>
        /// Lays out DeviceConfigToCSV as report sections.
        /// </summary>
        private List<Metafile> MakeReport(GP1EpochData DataFile)
        {
            ReportMaker rm = new ReportMaker(this);
            rm.header1 = "GP1 Summary Report";
            rm.header2 = string.Format("{0} {1}, {2} Recorder", DataFile.DeviceID.DeviceTypeName(),
                DataFile.DeviceID.SerialNumber, DataFile.RecorderString(DataFile.DeviceConfig));

            using (Font titleFont = new Font("Times", 54, FontStyle.Bold, GraphicsUnit.Pixel))
            using (Font textFont = new Font("Times", 42, FontStyle.Regular, GraphicsUnit.Pixel))
            using (Pen linePen = new Pen(Color.Black, 3))
            {
                rm.StartReport();
                // In the first section the values are one list; in the per-feature sections from
                // GP1Common each "name=value" gets its own line.
                rm.AddSections(DataFile.DeviceConfigToCSV(), titleFont, textFont, linePen, section => section > 1 ? "\n" : ", ");
                return rm.EndReport(DateTime.UtcNow);
            }
        }
    }
}
