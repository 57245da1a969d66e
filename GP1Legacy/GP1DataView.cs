/*
 * Shows an epoch data file as a grid with one row per record, where only the Notes column can be
 * edited. UpdateView checks the file and keeps it, then ProcessData builds the columns and
 * PopulateTable adds the rows. PopulateTable paints limit alerts yellow with a red cell and a
 * tooltip giving the configured limit, and paints invalid records red. Each row's Tag holds its
 * record index, so CellEndEdit writes a note back to the right RecordNotes entry even after a
 * sort, then calls DataChanged. SortCompare orders cells by their value type and breaks ties by
 * record number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml.Serialization;
using ObdaLin;
using static Dormelia.SensorDevice;
using PluginInterface;

namespace GP1Legacy
{
    public class GP1DataView : UserControl, IViewer
    {
        private const string gformat = ":0.00}g";
        private const string tempformat = ":0.0}°C";

        public GP1DataView()
        {
            InitializeComponent();
        }

        #region IViewer Members

        /// <summary>
        /// Set by the host through ViewerHost; nothing in this class reads it.
        /// </summary>
        private IHost mHost = null;

        public string ViewerName
        {
            get { return "GP1LegacyDataView"; }
        }

        public IHost ViewerHost
        {
            get { return mHost; }
            set { mHost = value; }
        }

        /// <summary>
        /// Never assigned here, so GetViewerMenu hands the host null and this viewer adds no menu.
        /// </summary>
        private ToolStripItem mViewerMenu = null;

        public ToolStripItem GetViewerMenu()
        {
            return mViewerMenu;
        }

        /// <summary>
        /// Likewise never assigned, so GetViewerToolBar returns null rather than an empty list.
        /// </summary>
        private List<ToolStripItem> mViewerToolBar = null;

        public List<ToolStripItem> GetViewerToolBar()
        {
            return mViewerToolBar;
        }

        public Control ViewerControl
        {
            get { return this; }
        }

        /// <summary>
        /// Printing is not offered, and PrintView reports failure without printing anything.
        /// </summary>
        public bool SupportPrint
        {
            get { return false; }
        }

        public bool PrintView(bool preview)
        {
            return false;
        }

        #endregion

        private GP1EpochData mDataFile = null;

        public bool UpdateView(GP1EpochData DataFile)
        {
            // RecordNotes must hold exactly one entry per record, because the row of record i
            // reads RecordNotes[i] and its edits write back to the same position.
            if (DataFile == null || DataFile.DeviceConfig == null || DataFile.RecordData == null || DataFile.RecordNotes == null || DataFile.RecordData.Count != DataFile.RecordNotes.Length)
            {
                // The popup gets a null owner, unlike the corruption popup in ProcessData, which
                // is owned by this control.
                MessagePopup.Show(null, "Could not display epoch data: missing data");
                return false;
            }
            // An empty record list is refused without a message, and nothing is stored or built.
            if (DataFile.RecordData.Count == 0) return false;

            // Kept before the grid is built so that CellEndEdit has a file to write notes into.
            this.mDataFile = DataFile;

            ProcessData(DataFile);

            return true;
        }

        private void ProcessData(GP1EpochData DataFile)
        {
            // The Orientation column is shown only when the top of the configured accelerometer
            // range is at most 2.5. For example, a range maximum of 2 keeps the column and 4 hides
            // it.
            bool hasOrtData = (DataFile.DeviceCaps.AccelRangeMaxValue(DataFile.DeviceConfig.AccelRange) <= 2.5);

            // Invalid records are counted first so one popup can report them all. The grid is
            // still built, and those rows are painted red later.
            int DataErrors = 0;

            for (int i = 0; i < DataFile.RecordData.Count; i++)
            {
                if (!DataFile.RecordData[i].valid) DataErrors++;
            }

            if (DataErrors > 0)
            {
                // With 1 bad record the text ends "1 bad record found."; with 3 it ends "3 bad
                // records found."
                MessagePopup.Show(this, string.Format("Data corruption detected. {0} bad record{1} found.", DataErrors, DataErrors > 1 ? "s" : ""));                
            }

            // Column order matters: Rows.Add in PopulateTable passes values in this order, and the
            // alert calls and format loops address columns by position (3 to 15).
            dataGridView1.Columns.Add("Number", "Number");
            dataGridView1.Columns.Add("Date", "Date");
            dataGridView1.Columns.Add("Time", "Time");
            dataGridView1.Columns.Add("XMax", "X+");
            dataGridView1.Columns.Add("XMin", "X-");
            dataGridView1.Columns.Add("XAvg", "X Average");
            dataGridView1.Columns.Add("YMax", "Y+");
            dataGridView1.Columns.Add("YMin", "Y-");
            dataGridView1.Columns.Add("YAvg", "Y Average");
            dataGridView1.Columns.Add("ZMax", "Z+");
            dataGridView1.Columns.Add("ZMin", "Z-");
            dataGridView1.Columns.Add("ZAvg", "Z Average");
            dataGridView1.Columns.Add("VMMax", "VM Max");
            dataGridView1.Columns.Add("VMAvg", "VM Average");
            dataGridView1.Columns.Add("Temperature", "Temperature");
            dataGridView1.Columns.Add("Orientation", "Orientation");
            dataGridView1.Columns.Add("Button", "Button");
            dataGridView1.Columns.Add("Notes", "Notes");

            // Notes gets no fixed width here, because it fills the remaining space below.
            dataGridView1.Columns["Number"].Width = 75;
            dataGridView1.Columns["Date"].Width = 70;
            dataGridView1.Columns["Time"].Width = 60;
            dataGridView1.Columns["XMax"].Width = 50;
            dataGridView1.Columns["XAvg"].Width = 80;
            dataGridView1.Columns["XMin"].Width = 50;
            dataGridView1.Columns["YMax"].Width = 50;
            dataGridView1.Columns["YAvg"].Width = 80;
            dataGridView1.Columns["YMin"].Width = 50;
            dataGridView1.Columns["ZMax"].Width = 50;
            dataGridView1.Columns["ZAvg"].Width = 80;
            dataGridView1.Columns["ZMin"].Width = 50;
            dataGridView1.Columns["VMMax"].Width = 70;
            dataGridView1.Columns["VMAvg"].Width = 85;
            dataGridView1.Columns["Temperature"].Width = 95;
            dataGridView1.Columns["Orientation"].Width = 95;
            dataGridView1.Columns["Button"].Width = 65;

            // Every column starts read-only, and Notes is opened for editing again straight after.
            for (int i = 0; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].ReadOnly = true;
                dataGridView1.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            dataGridView1.Columns["Notes"].ReadOnly = false;
            dataGridView1.Columns["Notes"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            // With Fill mode, Notes still keeps at least 500 pixels, so the grid scrolls sideways
            // on a narrow control.
            dataGridView1.Columns["Notes"].MinimumWidth = 500;
            dataGridView1.Columns["Notes"].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;

            // Positions 3 to 13 are the X, Y, Z and VM figures, shown to two decimals, so 0.456
            // displays as 0.46. Position 14 is Temperature, shown to one decimal.
            for (int i = 3; i <= 13; ++i)
            {
                dataGridView1.Columns[i].DefaultCellStyle.Format = "0.00";
            }
            dataGridView1.Columns[14].DefaultCellStyle.Format = "0.0";
            // Date cells hold the record's time stamp and show its day, so a Date sort goes by the
            // calendar: month-first text would put December before the January after it. Mono's
            // sort raises no SortCompare and compares the cells as DateTime by their ValueType.
            dataGridView1.Columns["Date"].CellTemplate.ValueType = typeof(DateTime);
            // The cell keeps the full DateTime but displays only month, day and year.
            dataGridView1.Columns["Date"].DefaultCellStyle.Format = "MM/dd/yyyy";

            // The column is hidden rather than left out, so the column positions used elsewhere
            // stay the same.
            if (!hasOrtData) dataGridView1.Columns["Orientation"].Visible = false;
            
            PopulateTable(DataFile);
            // Clears the selection so that no row starts highlighted.
            dataGridView1.ClearSelection();
        }

        private void PopulateTable(GP1EpochData DataFile)
        {
            // Same rule as in ProcessData; it decides whether an orientation alert is shown.
            bool hasOrtData = (DataFile.DeviceCaps.AccelRangeMaxValue(DataFile.DeviceConfig.AccelRange) <= 2.5);

            for (int i = 0; i < DataFile.RecordData.Count; i++)
            {
                // Number is the 1-based int i + 1, which SortCompare uses as the tie-breaker. Date
                // receives the DateTime itself, while Time receives text.
                int index = dataGridView1.Rows.Add(
                    i + 1,                                                                              //Number
                    DataFile.RecordData[i].TimeStamp,                                                   //Date
                    DataFile.RecordData[i].TimeStamp.ToString("HH:mm:ss"),                              //Time
                    DataFile.RecordData[i].X_Max,                                                       //XMax
                    DataFile.RecordData[i].X_Min,                                                       //XMin
                    DataFile.RecordData[i].X_Average,                                                   //XAvg
                    DataFile.RecordData[i].Y_Max,                                                       //YMax
                    DataFile.RecordData[i].Y_Min,                                                       //YMin
                    DataFile.RecordData[i].Y_Average,                                                   //YAvg
                    DataFile.RecordData[i].Z_Max,                                                       //ZMax
                    DataFile.RecordData[i].Z_Min,                                                       //ZMin
                    DataFile.RecordData[i].Z_Average,                                                   //ZAvg
                    DataFile.RecordData[i].VM_Max,                                                      //VMMax
                    DataFile.RecordData[i].VM_Average,                                                  //VMAvg
                    DataFile.RecordData[i].Temperature,                                                 //Temp
                    DataFile.RecordData[i].Ort.OrtString(),                                             //Orientation
                    DataFile.RecordData[i].Alerts.Button ? "Pressed" : " ",                             //Button
                    DataFile.RecordNotes[i]
                );
                // A sort moves the rows, so each row keeps the index of its record.
                dataGridView1.Rows[index].Tag = i;

                // Limit alerts are marked only on valid records; an invalid row gets red paint and
                // a tooltip in every cell instead.
                if (DataFile.RecordData[i].valid)
                {
                    if (DataFile.RecordData[i].Alerts.XMax)
                        SetCellAlert(index, 3, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.X_Max));

                    if (DataFile.RecordData[i].Alerts.XMin)
                        SetCellAlert(index, 4, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.X_Min));

                    if (DataFile.RecordData[i].Alerts.XMean)
                        SetCellAlert(index, 5, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.X_Mean));

                    if (DataFile.RecordData[i].Alerts.YMax)
                        SetCellAlert(index, 6, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.Y_Max));

                    if (DataFile.RecordData[i].Alerts.YMin)
                        SetCellAlert(index, 7, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.Y_Min));

                    if (DataFile.RecordData[i].Alerts.YMean)
                        SetCellAlert(index, 8, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.Y_Mean));

                    if (DataFile.RecordData[i].Alerts.ZMax)
                        SetCellAlert(index, 9, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.Z_Max));

                    if (DataFile.RecordData[i].Alerts.ZMin)
                        SetCellAlert(index, 10, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.Z_Min));

                    if (DataFile.RecordData[i].Alerts.ZMean)
                        SetCellAlert(index, 11, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.Z_Mean));

                    if (DataFile.RecordData[i].Alerts.VMMax)
                        SetCellAlert(index, 12, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.VM_Max));

                    if (DataFile.RecordData[i].Alerts.VMMean)
                        SetCellAlert(index, 13, string.Format("Limit = {0:0.00}g", DataFile.DeviceConfig.VM_Mean));

                    // A low or a high reading marks the same cell, and its tooltip lists both
                    // limits.
                    if (DataFile.RecordData[i].Alerts.TempLow || DataFile.RecordData[i].Alerts.TempHigh)
                        SetCellAlert(index, 14, string.Format("Low = {0:0.0}°C\nHigh = {1:0.0}°C", DataFile.DeviceConfig.Temp_Low, DataFile.DeviceConfig.Temp_High));

                    // Without this check, an alert could colour a hidden Orientation column and
                    // tint its row yellow with no visible cause.
                    if (hasOrtData && DataFile.RecordData[i].Alerts.Orientation)
                        SetCellAlert(index, 15, string.Format("Allowed Orientation = {0}", DataFile.DeviceConfig.Ort.OrtString()));
                }
                else
                {
                    // SetCellAlert is not called on this branch, so the red background is not
                    // overwritten by yellow.
                    dataGridView1.Rows[index].DefaultCellStyle.BackColor = Color.Red;
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[index].Cells[j].ToolTipText = "Invalid Record";
                    }
                }
            }

        }

        /// <summary>
        /// The whole row turns yellow, but only the cell that broke its limit gets red text and the
        /// tooltip. Several alerts on one row each mark their own cell.
        /// </summary>
        private void SetCellAlert(int row, int cell, string value)
        {
            dataGridView1.Rows[row].DefaultCellStyle.BackColor = Color.Yellow;
            dataGridView1.Rows[row].Cells[cell].Style.ForeColor = Color.Red;
            dataGridView1.Rows[row].Cells[cell].ToolTipText = value;
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Guards against an edit arriving before UpdateView has accepted a file.
            if (mDataFile == null) return;
            // The row's record, not its position: after a sort the two differ.
            mDataFile.RecordNotes[(int)dataGridView1.Rows[e.RowIndex].Tag] = Convert.ToString(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            // Tells the data file that its notes changed once the new text has been stored.
            mDataFile.DataChanged();
        }

        /// <summary>
        /// Null values sort before any value. When both are null, the tie-break below falls to the
        /// record number.
        /// </summary>
        private void dataGridView1_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            if (e.CellValue1 == null && e.CellValue2 == null) e.SortResult = 0;
            else if (e.CellValue1 == null) e.SortResult = -1;
            else if (e.CellValue2 == null) e.SortResult = 1;
            else
            {
                if (e.CellValue1 is int)
                {
                    // Plain subtraction works for the Number column, whose values are small
                    // positive row counts.
                    e.SortResult = (int)e.CellValue1 - (int)e.CellValue2;
                }
                else if (e.CellValue1 is double)
                {
                    // Math.Sign keeps small gaps from being cut to zero; for example, 1.3 - 1.2
                    // would become 0 if cast to int but gives 1 here.
                    e.SortResult = Math.Sign((double)e.CellValue1 - (double)e.CellValue2);
                }
                else if (e.CellValue1 is DateTime)
                {
                    e.SortResult = DateTime.Compare((DateTime)e.CellValue1, (DateTime)e.CellValue2);
                }
                else
                {
                    // Text columns such as Time compare as strings; zero-padded 24-hour times like
                    // 09:05:00 and 13:00:00 still sort in clock order.
                    e.SortResult = string.Compare(e.CellValue1.ToString(), e.CellValue2.ToString());
                }
            }

            // Equal cells fall back to record order. For example, two X+ values of 1.00 in records
            // 4 and 9 place record 4 first in an ascending sort.
            if (e.SortResult == 0 && e.Column.Name != "Number")
            {
                e.SortResult = (int)dataGridView1.Rows[e.RowIndex1].Cells["Number"].Value - (int)dataGridView1.Rows[e.RowIndex2].Cells["Number"].Value;
            }
            // Without Handled, the grid would ignore SortResult and use its own comparison.
            e.Handled = true;
        }

        #region Component Designer generated code

        /// <summary>
        /// Has no columns at design time; ProcessData adds all of them at run time.
        /// </summary>
        private DataGridViewNew dataGridView1;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Users cannot add, delete or resize rows, but they may reorder columns. A click selects
        /// the full row, and the sort and edit handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new DataGridViewNew();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToOrderColumns = true;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.BackgroundColor = SystemColors.ControlLightLight;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.Location = new Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 20;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new Size(469, 331);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.SortCompare += new DataGridViewSortCompareEventHandler(this.dataGridView1_SortCompare);
            this.dataGridView1.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            // 
            // GP1DataView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "GP1DataView";
            this.Size = new Size(967, 567);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
