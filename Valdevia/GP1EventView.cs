/*
 * Shows the event recordings of a GP1EpochData file as a table with one row per event and a graph
 * of the selected event's samples, and plugs into the host through IViewer. UpdateView checks and
 * stores the file, ProcessData builds the columns, and PopulateEventTable adds the rows. Selecting
 * row 0 then raises SelectionChanged, which turns that event's samples into five curves kept in
 * EventRecordPlot, whose indices match the checklist items. Checking an item adds its curve to the
 * graph and disables items with other units, so only like units share the graph. Edits to a Notes
 * cell are written back to the file's EventNotes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

using PluginInterface;
using static Dormelia.ttr;
using ObdaLin;

namespace Valdevia
{
    public partial class GP1EventView : UserControl, IViewer
    {
        /// <summary>
        /// Host set by the plugin framework through ViewerHost; this class only stores and returns
        /// it.
        /// </summary>
        private IHost mHost = null;
        /// <summary>
        /// Nothing in this class assigns the menu or the toolbar list, so GetViewerMenu and
        /// GetViewerToolBar return null unless they are set elsewhere.
        /// </summary>
        private ToolStripItem mViewerMenu = null;
        private List<ToolStripItem> mViewerToolBar = null;
        /// <summary>
        /// File currently shown. Every event handler returns early while it is null, so the grid
        /// and checklist do nothing before the first successful UpdateView.
        /// </summary>
        private GP1EpochData mDataFile = null;
        public GP1EventView()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent, because cklEvent is only created there.
            cklEvent.ItemClicked += new CheckList.ObjectDelegate(cklEvents_ItemClicked);
        }

        #region IViewer Members

        public string ViewerName
        {
            get
            {
                return "GP1EventView";
            }
        }

        public IHost ViewerHost
        {
            get
            {
                return mHost;
            }
            set
            {
                mHost = value;
            }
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

        /// <summary>
        /// Printing is not supported (SupportPrint is false), so this only shows the requested mode
        /// and reports failure.
        /// </summary>
        public bool PrintView(bool preview)
        {
            MessageBox.Show(string.Format("PrintView {0}", preview));
            return false;
        }

        public bool UpdateView(GP1EpochData DataFile)
        {
            // EventData and EventNotes are paired by index (event i has note i), so a length
            // mismatch is rejected along with any null part or a configuration with events
            // disabled.
            if ((DataFile == null) || (DataFile.DeviceConfig == null) || (DataFile.EventData == null) || (DataFile.EventNotes == null) ||
                (DataFile.EventData.Count != DataFile.EventNotes.Count) || !DataFile.DeviceConfig.Event_Enable)
            {
                MessagePopup.Show(null, "Could not display event data: missing data");
                return false;
            }
            // Don't process anything if no valid event data.
            if (DataFile.EventData.Count == 0) return false;
            // Stored before ProcessData, because building the grid raises SelectionChanged, and
            // that handler reads mDataFile.
            mDataFile = DataFile;
            ProcessData(DataFile);
            return true;
        }
        #endregion

        /// <summary>
        /// Invalid samples are only counted and reported; the data is still displayed. Columns are
        /// built in the order Number, Date, Time, Duration, Notes, and PopulateEventTable fills
        /// cells by those positions, so the two must change together.
        /// </summary>
        public void ProcessData(GP1EpochData DataFile)
        {
            string formatString = "0.000";

            int bad = 0;

            // Check for valid data.
            bad = 0;
            for (int i = 0; i < DataFile.EventData.Count; i++)
            {
                for (int j = 0; j < DataFile.EventData[i].Count; j++)
                {
                    if (DataFile.EventData[i][j].valid == false)
                        bad++;
                }
            }
            if (bad > 0)
            {
                // For example, 1 bad record gives "1 bad record found" and 3 give "3 bad records
                // found".
                MessagePopup.Show(this, string.Format("Data corruption detected. {0} bad record{1} found.", bad, bad > 1 ? "s" : ""));
            }

            // A file shown before is replaced: its columns and rows go first.
            dgvEvent.Columns.Clear();
            dgvEvent.Columns.Add("Number", "Number");
            dgvEvent.Columns["Number"].Width = 75;
            dgvEvent.Columns.Add("Date", "Date");
            dgvEvent.Columns["Date"].Width = 70;
            dgvEvent.Columns.Add("Time", "Time");
            dgvEvent.Columns["Time"].Width = 60;
            int column = dgvEvent.Columns.Add("Duration", "Duration");
            dgvEvent.Columns[column].Width = 60;
            dgvEvent.Columns[column].DefaultCellStyle.Format = formatString;
            // After this line, column holds the Notes index (4), which the loop below uses to keep
            // only that column writable.
            column = dgvEvent.Columns.Add("NOTES", "Notes");
            dgvEvent.Columns[column].Width = 60;
            dgvEvent.Columns[column].ReadOnly = false;
            dgvEvent.Columns[column].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgvEvent.Columns[column].MinimumWidth = 500;
            dgvEvent.Columns[column].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            foreach (DataGridViewColumn gvc in dgvEvent.Columns)
            {
                // Sorting is turned off so each row index stays equal to its index in EventData,
                // which SelectionChanged and CellEndEdit both depend on.
                gvc.SortMode = DataGridViewColumnSortMode.NotSortable;
                gvc.ReadOnly = (gvc.Index != column);    // Notes stays editable (Mono ignores the cell's ReadOnly)
                gvc.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            PopulateEventTable(DataFile);
            // Clearing the selection first and then selecting row 0 raises SelectionChanged, which
            // builds the graph list for the first event.
            dgvEvent.ClearSelection();
            if (dgvEvent.Rows.Count > 0)
                dgvEvent.Rows[0].Selected = true;
        }

        private void PopulateEventTable(GP1EpochData DataFile)
        {
            for (int i = 0; i < DataFile.EventData.Count; i++)
            {
                // Rows.Add() returns the index of the new row, which is used to fetch the row
                // itself.
                DataGridViewRow row = dgvEvent.Rows[dgvEvent.Rows.Add()];

                int column = 0;
                // The event number is the zero-based index into EventData.
                row.Cells[column++].Value = i;
                // Date and time come from the event's first sample, so every event needs at least
                // one sample.
                row.Cells[column++].Value = DataFile.EventData[i][0].TimeStamp.ToString("MM/dd/yyyy");
                row.Cells[column++].Value = DataFile.EventData[i][0].TimeStamp.ToString("HH:mm:ss");
                // For example, 250 samples give 2.5, shown as 2.500 with the column's "0.000"
                // format.
                row.Cells[column++].Value = DataFile.EventData[i].Count * 0.01; // Times 0.01 since every plot sample is 10 milliseconds.
                row.Cells[column].Value = DataFile.EventNotes[i];
                // ProcessData leaves only the Notes column writable, so a note edit reaches
                // CellEndEdit.
                row.Cells[column].ReadOnly = false;
                column++;

            }

        }

        #region Graphing
        /// <summary>
        /// Of these values, ExtractEventPlotData reads only XAxis, YAxis, ZAxis, VMAxis and
        /// Temperature; any other value gives a curve of zeros.
        /// </summary>
        private enum MeasurementParameter
        {
            None,
            X_Max,
            X_Min,
            X_Average,
            Y_Max,
            Y_Min,
            Y_Average,
            Z_Max,
            Z_Min,
            Z_Average,
            VM_Max,
            VM_Average,
            Temperature,
            Near_ZeroG_Count,
            Near_ZeroG_MaxDurration,
            Peak_Width_Peak,
            Peak_Width_Durration,
            Peak_Width_DeltaV,
            Peak_Width_Near_ZeroG,
            Battery_Voltage,
            Button_Press,
            First_Orientation,
            Orientations,
            XAxis,
            YAxis,
            ZAxis,
            VMAxis,
        }
        /// <summary>
        /// None is used by HideShowItems to mean "no unit filter" rather than as the unit of a
        /// curve.
        /// </summary>
        private enum MeasurementParameterUnits
        {
            None,
            G,
            ms,
            degc,
            volts,
            seconds,
            count,
            boolval,
            orientation
        }

        /// <summary>
        /// One curve that can be graphed: Data holds one value per 10 ms sample, and StartTime is
        /// the timestamp of the event's first sample.
        /// </summary>
        private class CDataRecordPlot
        {
            public string Name = "";
            public MeasurementParameter Measurement = MeasurementParameter.None;
            public MeasurementParameterUnits Units = MeasurementParameterUnits.G;
            public double[] Data = null;
            public Color GColor = Color.DarkGreen;
            public DateTime StartTime = DateTime.Now;
            public CDataRecordPlot(string pName, MeasurementParameter pMeasurement, MeasurementParameterUnits pUnits)
            {
                Name = pName;
                Measurement = pMeasurement;
                Units = pUnits;
            }
        }

        /// <summary>
        /// Position in this list is the checklist item index and the ctx value passed back by
        /// ItemClicked, so entries must be added in the same order as the checklist items.
        /// </summary>
        List<CDataRecordPlot> EventRecordPlot = new List<CDataRecordPlot>();


        private void btnClearEvent_Click(object sender, EventArgs e)
        {
            int i = 0;

            // Clear the checklist items and the graph
            foreach (CDataRecordPlot recordPlot in EventRecordPlot)
            {
                // Items are addressed by position, so the loop covers exactly as many items as
                // there are curves in EventRecordPlot.
                cklEvent.EnableItem(i, true);                
                cklEvent.GetItem(i).Checked = false;
                i++;
            }
            GraphEvent.ClearPlots();
        }
        private void dgvEvent_SelectionChanged(object sender, EventArgs e)
        {
            if (mDataFile == null) return;

            if (dgvEvent.SelectedRows.Count > 0)
            {
                // The selected row index is used directly as the event index, which holds because
                // rows are added in EventData order and cannot be sorted.
                PopulateEventGraphList(mDataFile.EventData[dgvEvent.SelectedRows[0].Index], dgvEvent.SelectedRows[0].Index);
            }
        }
        /// <summary>
        /// Rebuilds EventRecordPlot for one event with five curves in a fixed order: X, Y, Z, VM
        /// and Temperature. The overload with only a row number then rebuilds the checklist from
        /// that list, and data[0] requires the event to be non-empty.
        /// </summary>
        private void PopulateEventGraphList(List<RawDataRecord> data, int row)
        {
            ColorList cl = new ColorList();
            EventRecordPlot.Clear();

            // Define each plot

            CDataRecordPlot recordPlot = new CDataRecordPlot("X", MeasurementParameter.XAxis, MeasurementParameterUnits.G);
            recordPlot.StartTime = data[0].TimeStamp;
            recordPlot.Data = ExtractEventPlotData(data, recordPlot.Measurement);
            recordPlot.GColor = cl.GetNextColor();
            EventRecordPlot.Add(recordPlot);
            recordPlot = new CDataRecordPlot("Y", MeasurementParameter.YAxis, MeasurementParameterUnits.G);
            recordPlot.StartTime = data[0].TimeStamp;
            recordPlot.Data = ExtractEventPlotData(data, recordPlot.Measurement);
            recordPlot.GColor = cl.GetNextColor();
            EventRecordPlot.Add(recordPlot);
            recordPlot = new CDataRecordPlot("Z", MeasurementParameter.ZAxis, MeasurementParameterUnits.G);
            recordPlot.StartTime = data[0].TimeStamp;
            recordPlot.Data = ExtractEventPlotData(data, recordPlot.Measurement);
            recordPlot.GColor = cl.GetNextColor();
            EventRecordPlot.Add(recordPlot);
            recordPlot = new CDataRecordPlot("VM", MeasurementParameter.VMAxis, MeasurementParameterUnits.G);
            recordPlot.StartTime = data[0].TimeStamp;
            recordPlot.Data = ExtractEventPlotData(data, recordPlot.Measurement);
            recordPlot.GColor = cl.GetNextColor();
            EventRecordPlot.Add(recordPlot);
            recordPlot = new CDataRecordPlot("Temperature", MeasurementParameter.Temperature, MeasurementParameterUnits.degc);
            recordPlot.StartTime = data[0].TimeStamp;
            recordPlot.Data = ExtractEventPlotData(data, recordPlot.Measurement);
            recordPlot.GColor = cl.GetNextColor();
            EventRecordPlot.Add(recordPlot);
            PopulateEventGraphList(row);
        }

        private double[] ExtractEventPlotData(List<RawDataRecord> EvtData, MeasurementParameter meas)
        {
            // The output has the same length as the event, so index i of every curve refers to the
            // same sample.
            double[] data = new double[EvtData.Count];
            int i = 0;
            foreach (RawDataRecord rec in EvtData)
            {
                switch (meas)
                {
                    case MeasurementParameter.XAxis:
                        data[i] = rec.X;
                        break;
                    case MeasurementParameter.YAxis:
                        data[i] = rec.Y;
                        break;
                    case MeasurementParameter.ZAxis:
                        data[i] = rec.Z;
                        break;
                    case MeasurementParameter.VMAxis:
                        // Vector magnitude of the three axes; for example, X=0.6, Y=0.8 and Z=0
                        // give 1.0.
                        data[i] = Math.Sqrt(rec.X * rec.X + rec.Y * rec.Y + rec.Z * rec.Z);
                        break;
                    case MeasurementParameter.Temperature:
                        data[i] = rec.Temperature;
                        break;

                    default:
                        data[i] = 0;
                        break;
                }
                i++;
            }
            return data;
        }

        /// <summary>
        /// Empties the checklist and the graph, then adds one item per curve, with the item's
        /// context set to the curve's index and its text colour set to the curve's colour.
        /// </summary>
        private void PopulateEventGraphList(int row)
        {
            if (mDataFile == null) return;

            ColorList cl = new ColorList();
            cklEvent.ClearItems();
            GraphEvent.ClearPlots();
            // The pre-trigger time is scaled by 100, the same rate as the 0.01 step per sample
            // used for Duration and the plot time axis; a value of 1.5 gives 150.
            GraphEvent.SetTriggerMarker(true, mDataFile.DeviceConfig.ER_Set_PreTrig_Time * 100.0);
            int i = 0;
            string Units;
            foreach (CDataRecordPlot recordPlot in EventRecordPlot)
            {
                recordPlot.GColor = cl.GetNextColor();
                Units = MPUtoString(recordPlot.Units);
                if (Units != "")
                    Units = string.Format("({0})", Units);
                cklEvent.AddItem(string.Format("{0} {1}", recordPlot.Name, Units), i);
                cklEvent.GetItem(i).ForeColor = recordPlot.GColor;
                i++;
            }


            grpDisplayedVals.Text = string.Format("Displayed Values for record #{0}", row);


            // Hide and show data points to ensure only similar units are plotted.
            HideShowItems(cklEvent, EventRecordPlot, MeasurementParameterUnits.None);
        }

        /// <summary>
        /// Unit text used for checklist labels and the graph axis; None, count, boolval and
        /// orientation all give an empty string.
        /// </summary>
        private string MPUtoString(MeasurementParameterUnits meas)
        {
            string Units = "";

            switch (meas)
            {
                case MeasurementParameterUnits.G:
                    Units = "g";
                    break;
                case MeasurementParameterUnits.ms:
                    Units = "m/s";
                    break;
                case MeasurementParameterUnits.degc:
                    Units = "°C";
                    break;
                case MeasurementParameterUnits.volts:
                    Units = "v";
                    break;
                case MeasurementParameterUnits.seconds:
                    Units = "s";
                    break;
                case MeasurementParameterUnits.count:
                    Units = "";
                    break;
                case MeasurementParameterUnits.boolval:
                    Units = "";
                    break;
                case MeasurementParameterUnits.orientation:
                    Units = "";
                    break;
            }

            return Units;
        }

        /// <summary>
        /// With None, every item is re-enabled. With a unit, items with other units are disabled
        /// and matching items are left as they are. For example, checking X (g) disables
        /// Temperature (°C) while Y, Z and VM stay enabled.
        /// </summary>
        private void HideShowItems(CheckList ckl, List<CDataRecordPlot> drp, MeasurementParameterUnits units)
        {
            int i = 0;
            foreach (CDataRecordPlot cs in drp)
            {
                if (units == MeasurementParameterUnits.None)
                {
                    ckl.EnableItem(i, true);
                }
                else
                {
                    if (cs.Units != units)
                    {
                        ckl.EnableItem(i, false);
                    }
                }
                i++;
            }
        }
        #endregion

        private void dgvEvent_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (mDataFile == null) return;

            // Only the Notes column is writable, so the edited cell is always a note, and its row
            // index is the event index. Convert.ToString returns an empty string for a null cell
            // value, and DataChanged then notifies the file that it was modified.
            mDataFile.EventNotes[e.RowIndex] = Convert.ToString(dgvEvent.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            mDataFile.DataChanged();
        }

        private void cklEvents_ItemClicked(CheckList sender, object ctx)
        {
            // ctx is the index given to AddItem, which is also the curve's position in
            // EventRecordPlot.
            int i = (int)ctx;
            if (cklEvent.GetItem(i).Checked)
            {
                // The time axis starts at the event's first sample and advances 0.01 per sample,
                // and the axis label takes the curve's unit.
                GraphEvent.SetPlotTimeParameters(EventRecordPlot[i].StartTime, 0.01, MPUtoString(EventRecordPlot[i].Units));
                GraphEvent.AddPlot(EventRecordPlot[i].Name, EventRecordPlot[i].Data, EventRecordPlot[i].GColor);
                GraphEvent.AutoScale();
                HideShowItems(cklEvent, EventRecordPlot, EventRecordPlot[i].Units);
            }
            else
            {
                // Plots are removed by name, which works because the five curve names differ.
                GraphEvent.RemovePlot(EventRecordPlot[i].Name);
                GraphEvent.AutoScale();
                // Unit filtering is lifted only when the last curve is removed, so any choice of
                // units is possible again.
                if (GraphEvent.GetPlotCount() == 0)
                    HideShowItems(cklEvent, EventRecordPlot, MeasurementParameterUnits.None);
            }
        }
    }
}
