using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PluginInterface;
using ObdaLin;

namespace Valdevia
{
    /// <summary>
    /// The Stream tab: one grid row per stored segment, and a graph of the selected segment
    /// (Normal) or of the segment being recorded (Streaming).
    /// </summary>
    public partial class GPxStreamView : UserControl, IViewer
    {
        public enum DisMode
        {
            Normal,
            Streaming
        }

        /// <summary>
        /// Plot names, in checklist order; the first four are in g, the last in °C.
        /// </summary>
        private static readonly string[] PlotNames = { "X", "Y", "Z", "VM", "Temperature" };

        private IHost mHost = null;
        private ToolStripItem mViewerMenu = null;
        private List<ToolStripItem> mViewerToolBar = null;
        private GPxStreamData mDataFile = null;
        private DisMode mMode = DisMode.Normal;
        private Color[] mColors = new Color[PlotNames.Length];

        public GPxStreamView()
        {
            InitializeComponent();
            ColorList cl = new ColorList();
            for (int i = 0; i < PlotNames.Length; i++)
            {
                mColors[i] = cl.GetNextColor();
                cklStream.AddItem(string.Format("{0} ({1})", PlotNames[i], i < 4 ? "g" : "°C"), i);
                cklStream.GetItem(i).ForeColor = mColors[i];
            }
            cklStream.ItemClicked += new CheckList.ObjectDelegate(cklStream_ItemClicked);

            // Columns are filled by position in AddRow.
            dgvStream.Columns.Add("Number", "Number");
            dgvStream.Columns.Add("Date", "Date");
            dgvStream.Columns.Add("Time", "Time");
            dgvStream.Columns.Add("Duration", "Duration");
            dgvStream.Columns.Add("Range", "Range");
            int column = dgvStream.Columns.Add("NOTES", "Notes");
            dgvStream.Columns[column].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgvStream.Columns[column].MinimumWidth = 500;
            foreach (DataGridViewColumn gvc in dgvStream.Columns)
            {
                // Rows stay in segment order, so a row index is its segment index.
                gvc.SortMode = DataGridViewColumnSortMode.NotSortable;
                gvc.ReadOnly = (gvc.Index != column);
            }
        }

        #region IViewer Members

        public string ViewerName
        {
            get { return "GPxStreamView"; }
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
            get { return false; }
        }

        public bool PrintView(bool preview)
        {
            return false;
        }

        #endregion

        public void SetDisplayMode(DisMode mode)
        {
            mMode = mode;
        }

        /// <summary>
        /// Adds grid rows for segments stored since the last call and redraws the graph. A
        /// document with no segments yet is shown too, since it fills while recording.
        /// </summary>
        public bool UpdateView(GPxStreamData DataFile)
        {
            // DataView holds one display set per stored segment, by the same index.
            if ((DataFile == null) || (DataFile.StreamDataPoints == null) || (DataFile.GUISettings == null) ||
                (DataFile.GUISettings.DataView.Count != DataFile.StreamDataPoints.Count))
            {
                MessagePopup.Show(null, "Could not display stream data: missing data");
                return false;
            }
            if ((DataFile != mDataFile) || (dgvStream.Rows.Count > DataFile.StreamDataPoints.Count))
            {
                mDataFile = DataFile;
                dgvStream.Rows.Clear();
                GraphStream.ClearPlots();
            }
            int count = DataFile.StreamDataPoints.Count;
            if (dgvStream.Rows.Count < count)
            {
                for (int i = dgvStream.Rows.Count; i < count; i++)
                    AddRow(DataFile.StreamDataPoints[i], i);
                // In Normal mode selecting the newest segment plots it.
                dgvStream.ClearSelection();
                dgvStream.Rows[count - 1].Selected = true;
            }
            if (mMode == DisMode.Streaming)
                ShowView();
            return true;
        }

        private void AddRow(GPxStreamData.StreamDataSet set, int index)
        {
            DataGridViewRow row = dgvStream.Rows[dgvStream.Rows.Add()];
            DateTime t = set.Timestamp.ToLocalTime();
            row.Cells[0].Value = index;
            row.Cells[1].Value = t.ToString("MM/dd/yyyy");
            row.Cells[2].Value = t.ToString("HH:mm:ss");
            row.Cells[3].Value = string.Format("{0:0.00} s", set.X.Count * 0.01);
            row.Cells[4].Value = string.Format("±{0}g", set.AccelRange);
            row.Cells[5].Value = set.Notes;
        }

        /// <summary>
        /// Plots the whole segment being recorded or the selected one, with that segment's display
        /// set.
        /// </summary>
        private void ShowView()
        {
            if (mDataFile == null)
                return;
            if (mMode == DisMode.Streaming)
            {
                if (mDataFile.CurrentStreamSet == null)
                    return;
                grpDisplayedVals.Text = "Displayed Values while recording";
                PlotSet(mDataFile.CurrentStreamSet, mDataFile.CurrentDataView);
            }
            else if (dgvStream.SelectedRows.Count > 0)
            {
                int i = dgvStream.SelectedRows[0].Index;
                grpDisplayedVals.Text = string.Format("Displayed Values for segment #{0}", i);
                PlotSet(mDataFile.StreamDataPoints[i], mDataFile.GUISettings.DataView[i]);
            }
        }

        private void PlotSet(GPxStreamData.StreamDataSet set, GPxStreamData.CGUISettings_DataView dv)
        {
            List<double>[] data = { set.X, set.Y, set.Z, set.VM, set.Temperature };
            bool g = dv.X || dv.Y || dv.Z || dv.VM;
            // Only one unit is plotted at a time: any g series hides the temperature.
            bool[] show = { dv.X, dv.Y, dv.Z, dv.VM, dv.Temp && !g };

            GraphStream.ClearPlots();
            for (int i = 0; i < PlotNames.Length; i++)
            {
                cklStream.GetItem(i).Checked = show[i];
                cklStream.EnableItem(i, i < 4 ? !show[4] : !g);
                if (show[i] && (set.X.Count > 0))
                {
                    GraphStream.SetPlotTimeParameters(set.Timestamp.ToLocalTime(), 0.01, i < 4 ? "g" : "°C");
                    GraphStream.AddPlot(PlotNames[i], data[i].ToArray(), mColors[i]);
                }
            }
            GraphStream.AutoScale();
        }

        private void dgvStream_SelectionChanged(object sender, EventArgs e)
        {
            if (mMode == DisMode.Normal)
                ShowView();
        }

        private void cklStream_ItemClicked(CheckList sender, object ctx)
        {
            GPxStreamData.CGUISettings_DataView dv = null;
            if (mDataFile == null)
                return;
            if (mMode == DisMode.Streaming)
                dv = mDataFile.CurrentDataView;
            else if (dgvStream.SelectedRows.Count > 0)
                dv = mDataFile.GUISettings.DataView[dgvStream.SelectedRows[0].Index];
            if (dv == null)
                return;

            bool on = cklStream.GetItem((int)ctx).Checked;
            switch ((int)ctx)
            {
                case 0: dv.X = on; break;
                case 1: dv.Y = on; break;
                case 2: dv.Z = on; break;
                case 3: dv.VM = on; break;
                case 4: dv.Temp = on; break;
            }
            ShowView();
        }

        private void dgvStream_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (mDataFile == null)
                return;
            // Notes are written to the file, so an emptied cell (DBNull) becomes "".
            mDataFile.StreamDataPoints[e.RowIndex].Notes = Convert.ToString(dgvStream.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            mDataFile.DataChanged();
        }
    }
}
