using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ObdaLin;
using PluginInterface;

namespace GP1Legacy
{
    /// <summary>
    /// Plugin viewer "Summary": the device identity and the configuration, laid out as report
    /// pages by ReportMaker and shown in a page viewer. It is the view that prints. The
    /// constructor only builds the empty control; pages are made in UpdateView.
    /// </summary>
    public class GP1SummaryReport : UserControl, IViewer
    {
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
                DataFile.RecordData == null)
            {
                MessagePopup.Show(null, "Could not display summary: missing data");
                return false;
            }
            if (DataFile.RecordData.Count == 0) return false;

            List<Metafile> old = pageView.pages;
            pageView.pages = MakeReport(DataFile);
            foreach (Metafile mf in old) mf.Dispose();
            pageView.Invalidate(true);
            return true;
        }

        /// <summary>
        /// Lays out the document's identity and configuration as report sections, the way
        /// Valdevia's summary lays out its document.
        /// </summary>
        private List<Metafile> MakeReport(GP1EpochData DataFile)
        {
            ReportMaker rm = new ReportMaker(this);
            rm.header1 = "GP1 Summary Report";
            rm.header2 = string.Format("{0} - {1} Mode", DataFile.DeviceConfig.Notes, DataFile.ModeString(DataFile.DeviceConfig.Mode));

            using (Font titleFont = new Font("Times", 54, FontStyle.Bold, GraphicsUnit.Pixel))
            using (Font textFont = new Font("Times", 42, FontStyle.Regular, GraphicsUnit.Pixel))
            using (Pen linePen = new Pen(Color.Black, 3))
            {
                rm.StartReport();
                rm.AddSections(DataFile.IdentifyToCSV(DataFile.DeviceID, DataFile.DeviceCaps) +
                               DataFile.DeviceConfigToCSV(DataFile.DeviceConfig, DataFile.DeviceCaps, DataFile.DeviceNotes),
                               titleFont, textFont, linePen, section => " ");
                return rm.EndReport(DateTime.UtcNow);
            }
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
