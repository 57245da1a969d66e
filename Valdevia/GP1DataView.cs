/*
 * Shows one loaded epoch data file as a table of per-record measurements and as selectable graphs,
 * and plugs into a host through the IViewer members. UpdateView checks the file and hands it to
 * ProcessData, which rebuilds the grid columns and the DataRecordPlot list from the measurements
 * enabled in the device config. PopulateDataTable then fills one row per record, and
 * PopulateGraphList fills the checklist with one item per plottable series. Clicking a checklist
 * item extracts that series on first use and adds it to or removes it from the graph; while any
 * plot is shown, only series with the same unit stay selectable. Edits to the Notes column are
 * written back into the file's notes list, and grid columns, row cells and checklist items are all
 * matched to each other by position.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using PluginInterface;
using ObdaLin;
using static Dormelia.ttr;

namespace Valdevia
{
	public partial class GP1DataView : UserControl, IViewer
	{
		private const string gformat = ":0.00}g";
		private const string tempformat = ":0.0}°C";

        #region Type Defines

        /// <summary>
        /// Names the record field a plot series is drawn from; ExtractPlotData switches on it to
        /// pick the value for each record.
        /// </summary>
        enum MeasurementParameter
        {
            None = 0,
            X_Max,
            X_Min,
            X_Average,
            X_ThresholdCount,
            Y_Max,
            Y_Min,
            Y_Average,
            Y_ThresholdCount,
            Z_Max,
            Z_Min,
            Z_Average,
            Z_ThresholdCount,
            VM_Max,
            VM_Average,
            VM_ThresholdCount,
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
            VMAxis
        }

        /// <summary>
        /// Unit group of a series. MPUtoString turns it into the label suffix, and HideShowItems
        /// compares it so that only series of one unit can share the graph.
        /// </summary>
        enum MeasurementParameterUnits
        { 
            None = 0,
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
        /// One plottable series: its label, source field, unit and colour, plus its values once
        /// extracted. Its position in DataRecordPlot equals its checklist item index.
        /// </summary>
        class CDataRecordPlot
        {
            public string Name = "";
            public MeasurementParameter Measurement = MeasurementParameter.None;
            public MeasurementParameterUnits Units = MeasurementParameterUnits.G;
            /// <summary>
            /// Stays null until the series is first checked, then holds one value per record and is
            /// reused on later checks of the same item.
            /// </summary>
            public double[] Data = null;
            /// <summary>
            /// Overwritten by PopulateGraphList with the next colour from a ColorList, so the
            /// checklist text and the plot line share one colour.
            /// </summary>
            public Color GColor = Color.DarkGreen;
            public DateTime StartTime = DateTime.Now;
            public CDataRecordPlot(string pName, MeasurementParameter pMeasurement, MeasurementParameterUnits pUnits)
            {
                Name = pName;
                Measurement = pMeasurement;
                Units = pUnits;
            }
        }

        #endregion

		private IHost mHost = null;
		private ToolStripItem mViewerMenu = null;
		private List<ToolStripItem> mViewerToolBar = null;
		/// <summary>
		/// The file currently displayed; set only by a successful UpdateView. The click and edit
		/// handlers do nothing while it is null.
		/// </summary>
		private GP1EpochData mDataFile = null;
        /// <summary>
        /// Rebuilt by ProcessData with one entry per plottable grid column, in column order, so
        /// entry n matches checklist item n.
        /// </summary>
        List<CDataRecordPlot> DataRecordPlot = new List<CDataRecordPlot>();

		public GP1DataView()
		{
			InitializeComponent();
			// Subscribed after InitializeComponent because cklMeasurements is created there.
			cklMeasurements.ItemClicked += new CheckList.ObjectDelegate(cklMeasurements_ItemClicked);
		}

        #region IViewer methods

        public string ViewerName
        {
			get { return "GP1DataView"; }
		}

		public IHost ViewerHost
        {
			get
            {
                return mHost;
            }
			set
			{
				// Stored for the host; the viewer reports errors through MessagePopup rather than
				// through this reference.
				mHost = value;
			}
		}

		public ToolStripItem GetViewerMenu()
		{
			// Stays null, so the host receives no menu item from this viewer.
			return mViewerMenu;            // No global menu
		}

		public List<ToolStripItem> GetViewerToolBar()
		{
            return mViewerToolBar;        // No extras to global tool bar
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
			// Printing is not supported (SupportPrint is false), so this always reports failure
			// without printing anything.
			return false;
		}

		/// <summary>
		/// Update the viewer after the current data or config file has changed.
		/// </summary>
		/// <param name="DataFile">The "file" to be displayed. Can be be null</param>
		/// <returns>True, if the data can be displayed by the viwer</returns>
		public bool UpdateView(GP1EpochData DataFile)
		{
            // Rejects a file without config, records or notes, one whose record and note counts
            // differ (rows and notes are matched by the same index), or one whose config has data
            // disabled. The user is told, and the current display and mDataFile are left as they
            // were.
            if (DataFile == null || DataFile.DeviceConfig == null || DataFile.RecordData == null || DataFile.RecordNotes == null ||
                DataFile.RecordData.Count != DataFile.RecordNotes.Count || !DataFile.DeviceConfig.Data_Enable)
            {
                MessagePopup.Show(null, "Could not display epoch data: missing data");
                return false;
            }

            // A file with no records returns false without a message and without clearing the
            // grid, so anything shown before stays visible.
            if (DataFile.RecordData.Count == 0)
                return false;

			// Stored before ProcessData so the handlers can read the same file that the grid and
			// checklist were built from.
			mDataFile = DataFile;
			ProcessData(DataFile);
			return true;
		}

        private void ProcessData(GP1EpochData DataFile)
        {
            // Two-decimal format for measurement columns; for example 1.234 displays as 1.23.
            // Threshold count columns use "0" instead.
            string lformat = "0.00";
            int i, badRecords = 0;

            // Check for unsorted/corrupted samples
            badRecords = 0;
            // Counts records flagged not valid. They are still shown, and PopulateDataTable
            // colours them red.
            for (i = 0; i < DataFile.RecordData.Count; i++)
            {
                if (!DataFile.RecordData[i].valid)
                    badRecords++;
            }

            if (badRecords > 0)
            {
                // Pluralises the message: 1 gives "1 bad record found.", 3 gives "3 bad records
                // found."
                MessagePopup.Show(this, string.Format("Data corruption detected. {0} bad record{1} found.", badRecords, badRecords > 1 ? "s" : ""));
            }

            // A file shown before is replaced: its columns, rows, plot list and plots go first.
            dgvData.Columns.Clear();
            DataRecordPlot.Clear();
            GraphData.ClearPlots();

            // Number, Date and Time are always the first three columns, and PopulateDataTable
            // fills cells 0 to 2 on that basis.
            dgvData.Columns.Add("Number", "Number");
            dgvData.Columns["Number"].Width = 75;
            dgvData.Columns.Add("Date", "Date");
            dgvData.Columns["Date"].Width = 70;
            dgvData.Columns.Add("Time", "Time");
            dgvData.Columns["Time"].Width = 60;

            // Each enabled measurement adds a grid column and, when plottable, a DataRecordPlot
            // entry named by the column header, so the checklist label and the graph plot name
            // equal the header text. Every header is different, which lets RemovePlot find a plot
            // by name.
            if (DataFile.DeviceConfig.Measurement_Enable.XAxis_Max)
            {
                // Columns.Add returns the index of the new column, which is used to set that
                // column's width and format.
                i = dgvData.Columns.Add("XAS_Max", "X Max");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.X_Max, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.XAxis_Min)
            {
                i = dgvData.Columns.Add("XAS_Min", "X Min");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.X_Min, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.XAxis_Average)
            {
                i = dgvData.Columns.Add("XAS_Average", "X Average");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.X_Average, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.XAxis_ThresholdCount)
            {
                i = dgvData.Columns.Add("XAS_ThresholdCount", "X Threshold Count");
                dgvData.Columns[i].Width = 60;
                // Threshold counts are whole numbers, so they use the "0" format instead of two
                // decimals.
                dgvData.Columns[i].DefaultCellStyle.Format = "0";
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.X_ThresholdCount, MeasurementParameterUnits.count));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.YAxis_Max)
            {
                i = dgvData.Columns.Add("YAS_Max", "Y Max");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Y_Max, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.YAxis_Min)
            {
                i = dgvData.Columns.Add("YAS_Min", "Y Min");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Y_Min, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.YAxis_Average)
            {
                i = dgvData.Columns.Add("YAS_Average", "Y Average");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Y_Average, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.YAxis_ThresholdCount)
            {
                i = dgvData.Columns.Add("YAS_ThresholdCount", "Y Threshold Count");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = "0";
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Y_ThresholdCount, MeasurementParameterUnits.count));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.ZAxis_Max)
            {
                i = dgvData.Columns.Add("ZAS_Max", "Z Max");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Z_Max, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.ZAxis_Min)
            {
                i = dgvData.Columns.Add("ZAS_Min", "Z Min");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Z_Min, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.ZAxis_Average)
            {
                i = dgvData.Columns.Add("ZAS_Average", "Z Average");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Z_Average, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.ZAxis_ThresholdCount)
            {
                i = dgvData.Columns.Add("ZAS_ThresholdCount", "Z Threshold Count");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = "0";
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Z_ThresholdCount, MeasurementParameterUnits.count));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.VM_Max)
            {
                i = dgvData.Columns.Add("VM_Max", "VM Max");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.VM_Max, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.VM_Average)
            {
                i = dgvData.Columns.Add("VM_Average", "VM Average");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.VM_Average, MeasurementParameterUnits.G));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.VM_ThresholdCount)
            {
                i = dgvData.Columns.Add("VM_ThresholdCount", "VM Threshold Count");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = "0";
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.VM_ThresholdCount, MeasurementParameterUnits.count));
            }
            // Orientation adds two text columns and no plot entry, so orientation appears only in
            // the grid; PopulateDataTable fills both cells and advances by two.
            if (DataFile.DeviceConfig.Measurement_Enable.Orientation)
            {
                i = dgvData.Columns.Add("ORT_First", "First Orientation");
                dgvData.Columns[i].Width = 60;
                i = dgvData.Columns.Add("ORT_Orientation", "Orientation");
                dgvData.Columns[i].Width = 60;
            }
            if (DataFile.DeviceConfig.Measurement_Enable.Near_ZeroG_Count)
            { 
                i = dgvData.Columns.Add("NZG_Count", "Near zero g count");
                dgvData.Columns[i].Width = 65;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Near_ZeroG_Count, MeasurementParameterUnits.count));
            }
            if (DataFile.DeviceConfig.Measurement_Enable.Near_ZeroG_MaxDuration)
            { 
                i = dgvData.Columns.Add("NZG_Duration", "Near zero g Duration");
                dgvData.Columns[i].Width = 65;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Near_ZeroG_MaxDurration, MeasurementParameterUnits.seconds));
            }
            // Peak width adds four columns, and PopulateDataTable fills four cells and advances by
            // four. Only the first three get plot entries; the PD Near zero g column appears only
            // in the grid.
            if (DataFile.DeviceConfig.Measurement_Enable.Peak_Width)
            { 
                i = dgvData.Columns.Add("PW_Peak", "PD Peak");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Peak_Width_Peak, MeasurementParameterUnits.G));
               
                i = dgvData.Columns.Add("PW_Duration", "PD Duration");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Peak_Width_Durration, MeasurementParameterUnits.seconds));

                i = dgvData.Columns.Add("PW_DeltaV", "PD DeltaV");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                // DeltaV is tagged with the ms unit, which MPUtoString labels "m/s".
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Peak_Width_DeltaV, MeasurementParameterUnits.ms));

                i = dgvData.Columns.Add("PW_NZG", "PD Near zero g");
                dgvData.Columns[i].Width = 65;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
            }
            if (DataFile.DeviceConfig.Measurement_Enable.Temperature)
            { 
                i = dgvData.Columns.Add("TEMP", "Temperature");
                dgvData.Columns[i].Width = 65;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Temperature, MeasurementParameterUnits.degc));                
            }
            if (DataFile.DeviceConfig.Measurement_Enable.Button_Press)
            { 
                // Button Press gets a column but no plot entry, so it cannot be graphed.
                i = dgvData.Columns.Add("BUTTON", "Button Press");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
            }
            if (DataFile.DeviceConfig.Measurement_Enable.Battery_Voltage)
            { 
                i = dgvData.Columns.Add("VBAT", "Battery Voltage");
                dgvData.Columns[i].Width = 60;
                dgvData.Columns[i].DefaultCellStyle.Format = lformat;
                DataRecordPlot.Add(new CDataRecordPlot(dgvData.Columns[i].HeaderText, MeasurementParameter.Battery_Voltage, MeasurementParameterUnits.volts));
            }
            
            // Notes is always the last column. After this line i holds its index, which the loop
            // below uses to keep it editable.
            i = dgvData.Columns.Add("NOTES", "Notes");
            dgvData.Columns[i].Width = 60;
            dgvData.Columns[i].ReadOnly = false;
            // Fill mode gives Notes the remaining grid width, but never less than 500 pixels.
            dgvData.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgvData.Columns[i].MinimumWidth = 500;
            dgvData.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Disable header sorting, make cells read-only, set header alignment to center
            foreach (DataGridViewColumn icolumn in dgvData.Columns)
            {
                // With sorting disabled, row order stays equal to record order, which
                // dgvData_CellEndEdit relies on when it uses the row index to pick the note.
                icolumn.SortMode = DataGridViewColumnSortMode.NotSortable;
                // The Notes column (i) stays editable: Mono does not edit a cell of a read-only
                // column even when PopulateDataTable clears ReadOnly on the cell.
                icolumn.ReadOnly = (icolumn.Index != i);
                icolumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            // Order matters: rows can only be filled once all columns exist. PopulateGraphList
            // reads the DataRecordPlot list built above, and ClearSelection leaves no row
            // highlighted after filling.
            PopulateDataTable(DataFile);
            dgvData.ClearSelection();
            PopulateGraphList(DataFile);
        }


        /// <summary>
        /// Adds one row per record in record order. Cell index i starts after Number, Date and
        /// Time, then advances through the same measurement checks, in the same order, that
        /// ProcessData used to add the columns. Any change to one sequence must be made to the
        /// other, or values land under the wrong headers.
        /// </summary>
        private void PopulateDataTable(GP1EpochData DataFile)
        {
            int i;
            EpochDataRecord thisrecord;

            for (int index = 0; index < DataFile.RecordData.Count; index++)
            {
                // Rows.Add() returns the index of the new empty row, which is then fetched so its
                // cells can be set.
                DataGridViewRow row = dgvData.Rows[dgvData.Rows.Add()];
                thisrecord = DataFile.RecordData[index];

                i = 0;
                // The Number column shows the zero-based record index, so the first record is 0.
                row.Cells[i++].Value = index;
                // Date is written as month/day/four-digit year and time as 24-hour
                // hours:minutes:seconds, both taken from the record's TimeStamp.
                row.Cells[i++].Value = DataFile.RecordData[index].TimeStamp.ToString("MM/dd/yyyy");
                row.Cells[i++].Value = DataFile.RecordData[index].TimeStamp.ToString("HH:mm:ss");

                if (DataFile.DeviceConfig.Measurement_Enable.XAxis_Max)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].X_Max;
                    // If the record flags this alert, the cell is highlighted and its tooltip
                    // shows the configured limit; a limit of 2.5 gives "Limit = 2.50g". The value
                    // is written either way.
                    if (thisrecord.Alerts.XAxis_Max)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.XAS_Alert_Max));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.XAxis_Min)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].X_Min;
                    if (thisrecord.Alerts.XAxis_Min)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.XAS_Alert_Min));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.XAxis_Average)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].X_Average;
                    if (thisrecord.Alerts.XAxis_Average)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.XAS_Alert_Average_Min, DataFile.DeviceConfig.XAS_Alert_Average_Max));
                    // Average alerts show both bounds; for example -0.5 and 0.5 give "Low =
                    // -0.50g" and "High = 0.50g" on two tooltip lines.
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.XAxis_ThresholdCount)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].X_ThresholdCount;
                    if (thisrecord.Alerts.XAxis_ThresholdCount)
                        SetCellAlert(row, i, string.Format("Limit = {0}", DataFile.DeviceConfig.XAS_Alert_TC_Count));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.YAxis_Max)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Y_Max;
                    if (thisrecord.Alerts.YAxis_Max)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.YAS_Alert_Max));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.YAxis_Min)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Y_Min;
                    if (thisrecord.Alerts.YAxis_Min)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.YAS_Alert_Min));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.YAxis_Average)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Y_Average;
                    if (thisrecord.Alerts.YAxis_Average)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.YAS_Alert_Average_Min, DataFile.DeviceConfig.YAS_Alert_Average_Max));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.YAxis_ThresholdCount)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Y_ThresholdCount;
                    if (thisrecord.Alerts.YAxis_ThresholdCount)
                        SetCellAlert(row, i, string.Format("Limit = {0}", DataFile.DeviceConfig.YAS_Alert_TC_Count));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.ZAxis_Max)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Z_Max;
                    if (thisrecord.Alerts.ZAxis_Max)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.ZAS_Alert_Max));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.ZAxis_Min)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Z_Min;
                    if (thisrecord.Alerts.ZAxis_Min)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.ZAS_Alert_Min));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.ZAxis_Average)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Z_Average;
                    if (thisrecord.Alerts.ZAxis_Average)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.ZAS_Alert_Average_Min, DataFile.DeviceConfig.ZAS_Alert_Average_Max));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.ZAxis_ThresholdCount)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Z_ThresholdCount;
                    if (thisrecord.Alerts.ZAxis_ThresholdCount)
                        SetCellAlert(row, i, string.Format("Limit = {0}", DataFile.DeviceConfig.ZAS_Alert_TC_Count));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.VM_Max)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].VM_Max;
                    if (thisrecord.Alerts.VM_Max)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.VM_Alert_Max));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.VM_Average)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].VM_Average;
                    if (thisrecord.Alerts.VM_Average)
                        SetCellAlert(row, i, LimitGString(DataFile.DeviceConfig.VM_Alert_Average));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.VM_ThresholdCount)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].VM_ThresholdCount;
                    if (thisrecord.Alerts.VM_ThresholdCount)
                        SetCellAlert(row, i, string.Format("Limit = {0}", DataFile.DeviceConfig.VM_Alert_TC_Count));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.Orientation)
                {
                    // Both orientation cells hold text, and one orientation alert marks both of
                    // them with the allowed orientation.
                    row.Cells[i].Value = DataFile.RecordData[index].First_Orientation.OrtString();
                    row.Cells[i + 1].Value = DataFile.RecordData[index].Orientation.OrtString();
                    if (thisrecord.Alerts.Orientation)
                    {
                        SetCellAlert(row, i, string.Format("Allowed Orientation = {0}", DataFile.DeviceConfig.ORT_Alert_Correct.OrtString()));
                        SetCellAlert(row, i + 1, string.Format("Allowed Orientation = {0}", DataFile.DeviceConfig.ORT_Alert_Correct.OrtString()));
                    }
                    i += 2;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.Near_ZeroG_Count)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Near_ZeroG_Count;
                    if (thisrecord.Alerts.Near_ZeroG)
                        SetCellAlert(row, i, string.Format("Limit = {0}", DataFile.DeviceConfig.NZG_Alert_Count));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.Near_ZeroG_MaxDuration)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Near_ZeroG_MaxDurration;
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.Peak_Width)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Peak_Width_Peak;
                    row.Cells[i + 1].Value = DataFile.RecordData[index].Peak_Width_Durration;
                    row.Cells[i + 2].Value = DataFile.RecordData[index].Peak_Width_DeltaV;
                    row.Cells[i + 3].Value = DataFile.RecordData[index].Peak_Width_Near_ZeroG;
                    if (thisrecord.Alerts.Peak_Width)
                    {
                        // One peak-width alert marks all four peak-width cells with the same
                        // tooltip, which lists every configured peak-width limit and the logic
                        // operation.
                        string results = string.Format("Peak = {0}g\nDuration = {1}s\nDeltaV = {2}m/s\nNZG = {3}\nLogic Operation = {4}",
                            DataFile.DeviceConfig.PW_Alert_Peak, DataFile.DeviceConfig.PW_Alert_Durration, DataFile.DeviceConfig.PW_Alert_DeltaV,
                            DataFile.DeviceConfig.PW_Alert_NZG, DataFile.DeviceConfig.PW_Alert_Logic_OP);
                        SetCellAlert(row, i, results);
                        SetCellAlert(row, i + 1, results);
                        SetCellAlert(row, i + 2, results);
                        SetCellAlert(row, i + 3, results);
                    }
                    i += 4;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.Temperature)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Temperature;
                    // Either the low or the high alert marks the cell, and the tooltip shows both
                    // limits; for example -10 and 40 give "Low = -10.0°C" and "High = 40.0°C".
                    if (thisrecord.Alerts.Temperature_Low || thisrecord.Alerts.Temperature_High)
                        SetCellAlert(row, i, LimitTempString(DataFile.DeviceConfig.TEMP_Alert_Low, DataFile.DeviceConfig.TEMP_Alert_High));
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.Button_Press)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Button_Press;
                    i++;
                }
                if (DataFile.DeviceConfig.Measurement_Enable.Battery_Voltage)
                {
                    row.Cells[i].Value = DataFile.RecordData[index].Battery_Voltage;
                    i++;
                }
                
                // Notes are taken from RecordNotes at the same index; UpdateView has already
                // checked that both lists have the same count.
                row.Cells[i].Value = DataFile.RecordNotes[index];
                // ProcessData leaves only the Notes column writable, so user edits can reach
                // CellEndEdit only from this column.
                row.Cells[i].ReadOnly = false;
                // The cell is made writable again even though its column is not read-only, so the
                // Notes cell stays editable at both the column and the cell level.
                i++;
                                
                // Runs after the alerts so that red replaces the yellow alert background, and
                // "Invalid Record" replaces every cell's tooltip, including alert tooltips.
                if (!DataFile.RecordData[index].valid)
                {
                    // Make any invalid row fill red
                    row.DefaultCellStyle.BackColor = Color.Red;
                    for (int j = 0; j < row.Cells.Count; j++)
                    {
                        row.Cells[j].ToolTipText = "Invalid Record";
                    }
                }
            }
        }

        /// <summary>
        /// Fills the checklist with one item per DataRecordPlot entry, using the entry's list
        /// position as the item context. The click handler casts that context back to an int and
        /// uses it to index DataRecordPlot.
        /// </summary>
        private void PopulateGraphList(GP1EpochData DataFile)
        {
            ColorList cl = new ColorList();

            cklMeasurements.ClearItems();
            int index = 0;
            string units_str;
            foreach (CDataRecordPlot idr in DataRecordPlot)
            {
                idr.GColor = cl.GetNextColor();
                // Units without a label (count and the others MPUtoString does not map) get no
                // suffix; for example "X Max (g)" has one but "X Threshold Count " does not.
                units_str = MPUtoString(idr.Units);
                if (units_str != "")
                    units_str = string.Format("({0})", units_str);

                cklMeasurements.AddItem(string.Format("{0} {1}", idr.Name, units_str), index);
                cklMeasurements.GetItem(index).ForeColor = idr.GColor;
                index++;
            }

            // Starts with every item enabled, because nothing is plotted yet.
            HideShowItems(cklMeasurements, DataRecordPlot, MeasurementParameterUnits.None);
        }

        /// <summary>
        /// Display an alert condition in the data grid view
        /// </summary>
        /// <param name="row">Data Grid View row.</param>
        /// <param name="cell">Data Grid View column.</param>
        /// <param name="value">Text to show in the Alert tooltip</param>
        void SetCellAlert(DataGridViewRow row, int cell, string value)
        {
            row.DefaultCellStyle.BackColor = Color.Yellow;
            row.Cells[cell].Style.ForeColor = Color.Red;
            row.Cells[cell].ToolTipText = value;
        }

        string LimitGString(double val)
        {
            return string.Format("Limit = {0:0.00}g", val);
        }

        string LimitGString(double vallow, double valhigh)
        {
            return string.Format("Low = {0:0.00}g\nHigh = {1:0.00}g", vallow, valhigh);
        }

        string LimitTempString(double vallow, double valhigh)
        {
            return string.Format("Low = {0:0.0}°C\nHigh = {1:0.0}°C", vallow, valhigh);
        }

        /// <summary>
        /// Maps a unit to its label text. None, count, boolval and orientation fall through the
        /// switch and return an empty string.
        /// </summary>
        string MPUtoString(MeasurementParameterUnits meas)
        {
            string ret_str = "";
            
            switch (meas)
            {
                case MeasurementParameterUnits.G:
                    ret_str = "g"; break;
                case MeasurementParameterUnits.ms:
                    ret_str = "m/s"; break;
                case MeasurementParameterUnits.degc:
                    ret_str = "°C"; break;
                case MeasurementParameterUnits.volts:
                    ret_str = "v"; break;
                case MeasurementParameterUnits.seconds:
                    ret_str = "s"; break;
            }

            return ret_str;
        }

        #endregion

        /// <summary>
        /// Handles a checklist click after the item's checked state has changed; ctx is the item
        /// index given in PopulateGraphList.
        /// </summary>
        void cklMeasurements_ItemClicked (CheckList sender, object ctx)
        {
            if (mDataFile == null)
                return;

            // The index is used for both the checklist item and DataRecordPlot, which works
            // because both were built in the same order.
            int hititem = (int)ctx;
            if (cklMeasurements.GetItem(hititem).Checked)                // Item was checked
            {
                // Values are extracted once per series and cached in Data, so later checks of the
                // same item reuse them until ProcessData rebuilds the list.
                if (DataRecordPlot[hititem].Data == null)                // Plot values were not previously extracted
                {
                    DataRecordPlot[hititem].Data = ExtractPlotData(mDataFile.RecordData, DataRecordPlot[hititem].Measurement);
                }
                // The time parameters come from the first record's timestamp, which exists because
                // UpdateView rejects empty files, together with the configured epoch and the
                // series unit label.
                GraphData.SetPlotTimeParameters(mDataFile.RecordData[0].TimeStamp, mDataFile.DeviceConfig.Epoch, MPUtoString(DataRecordPlot[hititem].Units));
                GraphData.AddPlot(DataRecordPlot[hititem].Name, DataRecordPlot[hititem].Data, DataRecordPlot[hititem].GColor);
        
                // The graph is rescaled after every add or remove so its axes match the plots now
                // shown.
                GraphData.AutoScale();
                // Disables items of other units, so only series of the clicked item's unit can be
                // added next.
                HideShowItems(cklMeasurements, DataRecordPlot, DataRecordPlot[hititem].Units);
            }
            else // Item was unchecked
            {
                GraphData.RemovePlot(DataRecordPlot[hititem].Name);
                GraphData.AutoScale();

                // When the last plot is removed, all items are enabled again, so a different unit
                // group can be chosen.
                if (GraphData.GetPlotCount() == 0)
                    HideShowItems(cklMeasurements, DataRecordPlot, MeasurementParameterUnits.None);
            }
        }

        /// <summary>
        /// Hide or show checklist items based on absolute measurents, or measurment groups
        /// </summary>
        /// <param name="ckl">Checklist box to modify with new list of hidden and visible items</param>
        /// <param name="drp">List of items being modified</param>
        /// <param name="units">If  != None, disable the other unit types. If == None show all units</param>
        private void HideShowItems(CheckList ckl, List<CDataRecordPlot> drp, MeasurementParameterUnits units)
        {
            int index = 0;
            
            foreach (CDataRecordPlot idr in drp)
            {
                if (units == MeasurementParameterUnits.None)
                {
                    ckl.EnableItem(index, true);
                } else {
                    if (idr.Units != units)
                    {
                        ckl.EnableItem(index, false);
                    }
                }

                index++;
            }
        }

        /// <summary>
        /// Extract values from an array into a double array for plotting
        /// </summary>
        /// <param name="RecData">Array of values to plot</param>
        /// <param name="meas">Element to extract from the array and return as a double.</param>
        /// <returns>Array of values from RecData with the selected value populating the array.</returns>
        private double[] ExtractPlotData(List<EpochDataRecord> RecData, MeasurementParameter meas)
        {
            double[] retval = new double[RecData.Count];
            int index = 0;

            foreach (EpochDataRecord idata in RecData)
            {
                switch (meas)
                {
                    case MeasurementParameter.X_Max:
                        retval[index] = idata.X_Max;
                        break;
                    case MeasurementParameter.X_Min:
                        retval[index] = idata.X_Min;
                        break;
                    case MeasurementParameter.X_Average:
                        retval[index] = idata.X_Average;
                        break;
                    case MeasurementParameter.X_ThresholdCount:
                        retval[index] = idata.X_ThresholdCount;
                        break;
                    case MeasurementParameter.Y_Max:
                        retval[index] = idata.Y_Max;
                        break;
                    case MeasurementParameter.Y_Min:
                        retval[index] = idata.Y_Min;
                        break;
                    case MeasurementParameter.Y_Average:
                        retval[index] = idata.Y_Average;
                        break;
                    case MeasurementParameter.Y_ThresholdCount:
                        retval[index] = idata.Y_ThresholdCount;
                        break;
                    case MeasurementParameter.Z_Max:
                        retval[index] = idata.Z_Max;
                        break;
                    case MeasurementParameter.Z_Min:
                        retval[index] = idata.Z_Min;
                        break;
                    case MeasurementParameter.Z_Average:
                        retval[index] = idata.Z_Average;
                        break;
                    case MeasurementParameter.Z_ThresholdCount:
                        retval[index] = idata.Z_ThresholdCount;
                        break;
                    case MeasurementParameter.VM_Max:
                        retval[index] = idata.VM_Max;
                        break;
                    case MeasurementParameter.VM_Average:
                        retval[index] = idata.VM_Average;
                        break;
                    case MeasurementParameter.VM_ThresholdCount:
                        retval[index] = idata.VM_ThresholdCount;
                        break;
                    case MeasurementParameter.Temperature:
                        retval[index] = idata.Temperature;
                        break;
                    case MeasurementParameter.Near_ZeroG_Count:
                        retval[index] = idata.Near_ZeroG_Count;
                        break;
                    case MeasurementParameter.Near_ZeroG_MaxDurration:
                        retval[index] = idata.Near_ZeroG_MaxDurration;
                        break;
                    case MeasurementParameter.Peak_Width_Peak:
                        retval[index] = idata.Peak_Width_Peak;
                        break;
                    case MeasurementParameter.Peak_Width_Durration:
                        retval[index] = idata.Peak_Width_Durration;
                        break;
                    case MeasurementParameter.Peak_Width_DeltaV:
                        retval[index] = idata.Peak_Width_DeltaV;
                        break;
                    case MeasurementParameter.Peak_Width_Near_ZeroG:
                        // A true flag plots as 1.0 and a false one as 0.0, so the field can be
                        // drawn like any numeric series.
                        retval[index] = (idata.Peak_Width_Near_ZeroG) ? 1.0 : 0.0;
                        break;
                    case MeasurementParameter.Battery_Voltage:
                        retval[index] = idata.Battery_Voltage;
                        break;
                    case MeasurementParameter.Button_Press:
                        retval[index] = (idata.Button_Press) ? 1.0 : 0.0;
                        break;
                    case MeasurementParameter.First_Orientation:
			            retval[index] = 0.0; // Not supported
                        break;
                    case MeasurementParameter.Orientations:
			            retval[index] = 0.0; // Not supported
                        break;
                    default:
                        // Covers None and the axis members, which have no source field here.
                        retval[index] = 0.0;
                        break;

                }

                index++;
            }

            return retval;
        }

        /// <summary>
        /// Enables and unchecks every checklist item (one per DataRecordPlot entry), then removes
        /// all plots. Cached Data arrays are kept, so checking an item again needs no new
        /// extraction.
        /// </summary>
        private void btnClearData_Click(object sender, EventArgs e)
        {
            int index = 0;
            foreach (CDataRecordPlot idr in DataRecordPlot)
            {
                cklMeasurements.EnableItem(index, true);
                cklMeasurements.GetItem(index).Checked = false;
                index++;
            }

            GraphData.ClearPlots();
        }

        /// <summary>
        /// Handles the end of an edit in the grid. Only the Notes column is editable, so the edited
        /// cell is a note.
        /// </summary>
        private void dgvData_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (mDataFile == null)
                return;

            // The row index equals the record index because rows were added in record order and
            // sorting is disabled. Convert.ToString turns a null cell value into an empty string.
            // DataChanged is then called on the file.
            mDataFile.RecordNotes[e.RowIndex] = Convert.ToString(dgvData.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            mDataFile.DataChanged();
        }
	}
}
