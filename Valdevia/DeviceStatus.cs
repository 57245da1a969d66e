/*
 * Shows a modal report on a recorder. The Load handler fills a StatusList from a set of reads on
 * tt and fills the live axis and temperature labels. It then starts two timers that repeat those
 * two refreshes until OK or closing stops them. UpdateDeviceInfo gathers the reads and hands them
 * to MakeInfo, which builds rows through MakeID, the AddItem overloads, AddSectionHeader,
 * AlertString and the two enabled-flag listers. Every failure path stops both timers through
 * EnableTimers before showing a popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObdaLin;
using Dormelia;

namespace Valdevia
{
    /// <summary>
    /// Modal status dialog for the device in tt, which must be set before the form loads. A 2000 ms
    /// timer refreshes the detail list and a second timer refreshes the live axis and temperature
    /// labels.
    /// </summary>
    public class DeviceStatus : Form
    {
        /// <summary>
        /// Used only by AddSectionHeader rows; body rows use BodyFont below.
        /// </summary>
        private Font HeaderFont = new Font("Microsoft Sans Serif", 12, FontStyle.Bold);
        private Font BodyFont = new Font("Microsoft Sans Serif", 8);
        /// <summary>
        /// Every refresh reads through this object. Casting null to sdcomm succeeds, so a null here
        /// fails at the Identify call with an exception that the catch in UpdateDeviceInfo does not
        /// handle.
        /// </summary>
        public ttr tt;
        private Button btnOK;
        private GroupBox groupBox2;
        private Label labX;
        private Label labZ;
        private Label labY;
        private Timer tmrStatus;
        private Timer tmrAxis;
        /// <summary>
        /// Holds both timers, so disposing it in Dispose also releases them.
        /// </summary>
        private IContainer components = null;
        private GroupBox groupBox3;
        private StatusList lstDetail;
        private Label labTemp;

        public DeviceStatus()
        {
            InitializeComponent();
        }

        private void UpdateDeviceInfo()
        {
            List<StatusList.lineitem> lines = new List<StatusList.lineitem>();
            Dormelia.sdcomm.DeviceIdentify id = null;
            Dormelia.ttr.DeviceInfo info = null;
            Dormelia.ttr.DeviceStatus status = null;
            Dormelia.ttr.DeviceAlerts alerts = null;
            Dormelia.ttr.DeviceConfig config = null;
            Dormelia.ttr.DeviceCaps caps = null;
            Dormelia.ttr.DevicePassword passwd = null;
            // These defaults are never shown: if any read fails, the method returns before
            // building rows.
            double percentbat = 0;
            string notes = "";
            
            try {
                // The identify call needs the sdcomm view of the same device object, so the cast
                // throws InvalidCastException if tt is some other ttr. Only TTR_Exception is
                // caught below, so that failure and any other exception leave this method
                // unhandled.
                id = ((Dormelia.sdcomm)tt).Identify();
                info = tt.GetDeviceInfo();
                status = tt.GetDeviceStatus();
                alerts = tt.GetAlerts();
                config = tt.GetDeviceConfig();
                caps = tt.GetDeviceCaps();
                passwd = tt.GetDevicePassword();
                percentbat = tt.GetPercentBat();
                notes = tt.GetScratchPadString();
            } catch (Dormelia.ttrbase.TTR_Exception e) {
                // When this happens during Load, the disable does not last, because Load goes on
                // to call EnableTimers(true) right after UpdateDeviceInfo returns.
                EnableTimers(false);
                MessagePopup.Show(this, String.Format("Could not get device information: {0}", e.Message));
                return;
            }

            // MakeInfo dereferences every fetched object, so it only runs after all nine reads
            // succeed.
            lines.AddRange(MakeInfo(percentbat, status, alerts, info, id, config, caps, passwd, notes));
            // The whole row list is rebuilt from fresh reads on every call and handed over in one
            // call.
            lstDetail.UpdateStatus(lines);
        }

        /// <summary>
        /// A header row uses an indent of 10, the bold font and an empty value. The trailing true
        /// flag is also passed for name-only rows.
        /// </summary>
        private void AddSectionHeader(List<StatusList.lineitem> props, string Header)
        {
            props.Add(new StatusList.lineitem(10, HeaderFont, Header, Brushes.Black, "", Brushes.Black, true)); 
        }

        /// <summary>
        /// Name-only row with an empty value, used by the enabled-measurement and enabled-alert
        /// lists.
        /// </summary>
        private void AddItem(List<StatusList.lineitem> props, string Name)
        {
            props.Add(new StatusList.lineitem(0, BodyFont, Name, Brushes.Black, "", Brushes.Black, true)); 
        }

        private void AddItem(List<StatusList.lineitem> props, string Name, string Value)
        {
            AddItem(props, Name, Value, Brushes.Black);
        }

        /// <summary>
        /// Only the value colour can vary; names are always drawn in black. Unlike the name-only
        /// rows, no trailing flag is passed to lineitem.
        /// </summary>
        private void AddItem(List<StatusList.lineitem> props, string Name, string Value, Brush ValueBrush)
        {
            props.Add(new StatusList.lineitem(0, BodyFont, Name, Brushes.Black, Value, ValueBrush)); 
        }
        
        /// <summary>
        /// Produces the Device Info header and four identity rows. MakeInfo appends Date of
        /// Manufacture right after them, so that row falls in the same section.
        /// </summary>
        private List<StatusList.lineitem> MakeID(Dormelia.sdcomm.DeviceIdentify id)
        {
            List<StatusList.lineitem> props = new List<StatusList.lineitem>();
            /*
             * Device ID Information  
             **/    
            AddSectionHeader(props,"Device Info");
            AddItem(props, "Device Type", id.DeviceTypeName());
            AddItem(props, "Serial Number", id.SerialNumber);
            AddItem(props, "Firmware Version", id.FirmwareVersion.VersionString());
            AddItem(props, "Hardware Version", String.Format("{0}", id.DeviceRevision));
            return props;
        }

        /// <summary>
        /// Rows come out in three sections, Device Info, Device Status and Device Config. Two more
        /// sections follow at the end only when the configuration is valid and data recording is
        /// enabled.
        /// </summary>
        private List<StatusList.lineitem> MakeInfo(double pbat, Dormelia.ttr.DeviceStatus status, Dormelia.ttr.DeviceAlerts alerts, Dormelia.ttr.DeviceInfo info, Dormelia.sdcomm.DeviceIdentify id, Dormelia.ttr.DeviceConfig config, Dormelia.ttr.DeviceCaps caps, Dormelia.ttr.DevicePassword passwd, string notes)
        {
            List<StatusList.lineitem> props = new List<StatusList.lineitem>();
            double perc;
            string tmp;

            /*
             * Device ID General Information
             * */
            props.AddRange(MakeID(id));
            AddItem(props, "Date of Manufacture", info.DateOfManufacture);
           
            /*
             * Device Dynamic Status
             **/
            AddSectionHeader(props,"Device Status");
            tmp = "Tracking Status";
            switch(status.State) 
            {
                case ttr.MonitorState.IDLE:
                    AddItem(props, tmp, "Idle");
                    break;
                case ttr.MonitorState.WAITING_ON_CONFIGURATION:
                    // Reaching the last branch assumes a delayed start is configured whenever
                    // remote start is off; it is not checked.
                    if (config.Remote_Start && (config.Delayed_Start != 0))
                        AddItem(props, tmp, "Waiting - Remote / Delayed Start");
                    else if (config.Remote_Start)
                        AddItem(props, tmp, "Waiting - Remote Start");
                    else
                        AddItem(props, tmp, "Waiting - Delayed Start");
                break;
                case ttr.MonitorState.PREPROCESS:
                    AddItem(props, tmp, "Waiting - PreProcessing");
                    break;
                case ttr.MonitorState.MONITORING:
                    AddItem(props, tmp, "Monitoring");
                    break;
                case ttr.MonitorState.STREAMING:
                    AddItem(props, tmp, "Streaming");
                    break;
                // Any state value not listed above shows as Unknown instead of throwing.
                default:
                    AddItem(props, tmp, "Unknown");   
                break; 
            };
            // The battery value is a fraction from 0 to 1, so 0.874 shows as "87%".
            AddItem(props, "Battery Level", String.Format("{0:0}%", pbat * 100));

            if (config.Data_Enable)
            {
                // Used pages over the configured maximum, so 50 of 200 pages gives 0.25 and shows
                // "75%" free. A zero maximum makes the double division yield Infinity or NaN
                // instead of throwing.
                perc = ((double)status.Data_Flash_Count / (double)config.Data_Flash_Max_Pages);
                // The {0:0} format rounds to a whole percent, so 0.2468 used gives 75.32 and shows
                // "75%".
                AddItem(props, "Free Data Memory", String.Format("{0:0}%", 100 - (perc * 100)));
            }

            if (config.Event_Enable)
            {
                // Same calculation as data memory, using the event page count and the event page
                // maximum.
                perc = ((double)status.Event_Flash_Count / (double)config.Event_Flash_Max_Pages);
                AddItem(props, "Free Event Memory", String.Format("{0:0}%", 100 - (perc * 100)));
            }

            tmp = this.AlertString(alerts);
            // An empty string from AlertString means no alert bit is set, shown here as "none".
            AddItem(props, "Triggered Alerts", String.Format("{0}", tmp == "" ? "none" : tmp)); 
            
                   
            /*
             * Device Configuration
             **/
            AddSectionHeader(props, "Device Config");
            // When the configuration is not valid, only a single "Not Configured" row follows the
            // header, and none of the mode, epoch or range rows appear.
            if (config.valid)
            {
                // The mode text comes only from the two enable flags; with both off it reads
                // "None".
                if (config.Data_Enable && config.Event_Enable)
                    tmp = "Data & Event";
                else if (config.Data_Enable)
                    tmp = "Data";
                else if (config.Event_Enable)
                    tmp = "Event";
                else
                    tmp = "None";

                AddItem(props, "Recorder Mode", tmp);
                // The {0:0} format shows the epoch as a whole number of seconds.
                AddItem(props, "Epoch", String.Format("{0:0} Seconds", config.Epoch));
                // The raw range setting is turned into g through the device capabilities, so the
                // same setting can show different values on different hardware.
                AddItem(props, "Accelerometer Range",  String.Format("{0:0} g", caps.AccelRange(config.Accel_Range)));
                AddItem(props, "Mission ID", config.Notes);
                AddItem(props, "Mission Notes", notes);
                // Only whether a password is set is shown, never the password itself.
                AddItem(props, "Passsword", passwd.enabled ? "Enabled" : "Disabled");
                
                /* Device Configuration  */
                if (config.Data_Enable)
                {
                    AddSectionHeader(props, "Enabled Measurements");                
                    this.EnabledMeasurementsString(props, config.Measurement_Enable);                   
                    AddSectionHeader(props, "Enabled Alerts");
                    this.EnabledAlertsString(props, config.Alert_Enable);
                }
                
            } else {
                AddItem(props, "Not Configured", "");
            }

            return props;
        }        

        /// <summary>
        /// Appends one name-only row for each set flag, in a fixed order: X, Y and Z axes, then VM,
        /// orientation, temperature, near-zero-g, peak width, button and battery. With no flags
        /// set, the section header stands alone.
        /// </summary>
        private void EnabledMeasurementsString(List<StatusList.lineitem> props, Dormelia.ttr.DeviceMeasurements meas)
        {
            if (meas.XAxis_Max) AddItem(props, "XAxis Max");
            if (meas.XAxis_Min) AddItem(props, "XAxis Min");
            if (meas.XAxis_Average) AddItem(props, "XAxis Average");
            if (meas.XAxis_ThresholdCount) AddItem(props, "XAxis Threshold Count");

            if (meas.YAxis_Max) AddItem(props, "YAxis Max");
            if (meas.YAxis_Min) AddItem(props, "YAxis Min");
            if (meas.YAxis_Average) AddItem(props, "YAxis Average");
            if (meas.YAxis_ThresholdCount) AddItem(props, "YAxis Threshold Count");

            if (meas.ZAxis_Max) AddItem(props, "ZAxis Max");
            if (meas.ZAxis_Min) AddItem(props, "ZAxis Min");
            if (meas.ZAxis_Average) AddItem(props, "ZAxis Average");
            if (meas.ZAxis_ThresholdCount) AddItem(props, "ZAxis Threshold Count");

            if (meas.VM_Max) AddItem(props, "VM Max");
            if (meas.VM_Average) AddItem(props, "VM Average");
            if (meas.VM_ThresholdCount) AddItem(props, "VM Threshold Count");

            if (meas.Orientation) AddItem(props, "Orientation");
            if (meas.Temperature) AddItem(props, "Temperature");

            if (meas.Near_ZeroG_Count) AddItem(props, "Near ZeroG Count");
            if (meas.Near_ZeroG_MaxDuration) AddItem(props, "Near ZeroG Max Duration");

            if (meas.Peak_Width) AddItem(props, "Peak Width");

            if (meas.Button_Press) AddItem(props, "Button Press");
            if (meas.Battery_Voltage) AddItem(props, "Battery Voltage");
        }    
            
        /// <summary>
        /// Lists the alerts enabled in the configuration, unlike AlertString, which reports the
        /// triggered alerts; both read the same DeviceAlerts type. There are no memory-full or
        /// power-cycle rows here.
        /// </summary>
        private void EnabledAlertsString(List<StatusList.lineitem> props, Dormelia.ttr.DeviceAlerts alerts)
        {

            if (alerts.XAxis_Max) AddItem(props, "XAxis Max");
            if (alerts.XAxis_Min) AddItem(props, "XAxis Min");
            if (alerts.XAxis_Average) AddItem(props, "XAxis Average");
            if (alerts.XAxis_ThresholdCount) AddItem(props, "XAxis Threshold Count");

            if (alerts.YAxis_Max) AddItem(props, "YAxis Max");
            if (alerts.YAxis_Min) AddItem(props, "YAxis Min");
            if (alerts.YAxis_Average) AddItem(props, "YAxis Average");
            if (alerts.YAxis_ThresholdCount) AddItem(props, "YAxis Threshold Count");

            if (alerts.ZAxis_Max) AddItem(props, "ZAxis Max");
            if (alerts.ZAxis_Min) AddItem(props, "ZAxis Min");
            if (alerts.ZAxis_Average) AddItem(props, "ZAxis Average");
            if (alerts.ZAxis_ThresholdCount) AddItem(props, "ZAxis Threshold Count");

            if (alerts.VM_Max) AddItem(props, "VM Max");
            if (alerts.VM_Average) AddItem(props, "VM Average");
            if (alerts.VM_ThresholdCount) AddItem(props, "VM Threshold Count");

            if (alerts.Orientation) AddItem(props, "Orientation");

            if (alerts.Temperature_Low) AddItem(props, "Temperature Low");
            if (alerts.Temperature_High) AddItem(props, "Temperature High");

            if (alerts.Near_ZeroG) AddItem(props, "Near ZeroG");
            if (alerts.Peak_Width) AddItem(props, "Peak Width");
        }


        /// <summary>
        /// Triggered alerts joined with ", " in a fixed order: the memory-full and power-cycle
        /// flags first, then the axis, VM, orientation, temperature, near-zero-g and peak-width
        /// flags. With no flags set it returns an empty string.
        /// </summary>
        private string AlertString(Dormelia.ttr.DeviceAlerts alerts)
        {
            List<string> props = new List<string>();
            string text = "";

            if (alerts.Full_Data) props.Add("Full Data");
            if (alerts.Full_Event) props.Add("Full Event");
            if (alerts.Power_Cycle) props.Add("Power Cycle");
                    
            if (alerts.XAxis_Max) props.Add("XAxis Max");
            if (alerts.XAxis_Min) props.Add("XAxis Min");
            if (alerts.XAxis_Average) props.Add("XAxis Average");
            if (alerts.XAxis_ThresholdCount) props.Add("XAxis Threshold Count");

            if (alerts.YAxis_Max) props.Add("YAxis Max");
            if (alerts.YAxis_Min) props.Add("YAxis Min");
            if (alerts.YAxis_Average) props.Add("YAxis Average");
            if (alerts.YAxis_ThresholdCount) props.Add("YAxis Threshold Count");

            if (alerts.ZAxis_Max) props.Add("ZAxis Max");
            if (alerts.ZAxis_Min) props.Add("ZAxis Min");
            if (alerts.ZAxis_Average) props.Add("ZAxis Average");
            if (alerts.ZAxis_ThresholdCount) props.Add("ZAxis Threshold Count");

            if (alerts.VM_Max) props.Add("VM Max");
            if (alerts.VM_Average) props.Add("VM Average");
            if (alerts.VM_ThresholdCount) props.Add("VM Threshold Count");

            if (alerts.Orientation) props.Add("Orientation");

            if (alerts.Temperature_Low) props.Add("Temperature Low");
            if (alerts.Temperature_High) props.Add("Temperature High");

            if (alerts.Near_ZeroG) props.Add("Near ZeroG");
            if (alerts.Peak_Width) props.Add("Peak Width");

            // The separator goes only between items, so Full Data and Orientation give "Full Data,
            // Orientation" with no trailing comma.
            for (int i = 0; i < props.Count; i++)
            {
                text += props[i];
                if (i + 1 < props.Count)
                    text += ", ";
            }

            return text;
        }
                
        /// <summary>
        /// Any exception here stops both timers before the popup, so a modal message cannot pile up
        /// behind further ticks. It then closes the dialog with Cancel.
        /// </summary>
        private void UpdateDeviceAxis()
        {
            double x,y,z,t;
            try
            {
                // Both reads finish before any label changes, so a failed read leaves all four
                // labels showing their previous values.
                tt.GetCurrentSample(out x, out y, out z);
                t = tt.GetTemperature();
                // The width of 5 keeps the labels from shifting, so -1.46 shows as "X:  -1.5g".
                labX.Text = String.Format("X: {0,5:0.0}g", Math.Round(x, 1));
                labY.Text = String.Format("Y: {0,5:0.0}g", Math.Round(y, 1));
                labZ.Text = String.Format("Z: {0,5:0.0}g", Math.Round(z, 1));
                // The temperature uses the same rounding and width as the axes, so 23.04 shows as
                // "Temperature:  23.0°C".
                labTemp.Text = String.Format("Temperature: {0,5:0.0}{1}", Math.Round(t, 1), "°C");                

            } catch (Exception e) {
                EnableTimers(false);
                MessagePopup.Show(this, String.Format("Could not get device axis information: {0}", e.Message));
                // Setting DialogResult on a modal form closes it, which also runs
                // DeviceStatus_FormClosing.
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// The two timers are always switched together; no shown path runs one without the other.
        /// </summary>
        private void EnableTimers(bool en) {
            tmrStatus.Enabled = en;
            tmrAxis.Enabled = en;
        }

        /// <summary>
        /// One immediate refresh of both views runs before the timers start, so the dialog never
        /// opens blank. If the axis read fails here, the timers are started anyway, after the
        /// dialog has already been set to Cancel.
        /// </summary>
        private void DeviceStatus_Load(object sender, EventArgs e)
        {
            UpdateDeviceInfo();
            UpdateDeviceAxis();
            EnableTimers(true);
            // The OK button doubles as the Enter and Escape key, so either key goes through
            // btnOK_Click, which stops the timers.
            this.CancelButton = btnOK;
            this.AcceptButton = btnOK;
            // Starting focus is on the detail list rather than on the OK button.
            lstDetail.Focus();
        }

        /// <summary>
        /// Repeats the full set of device reads every 2000 ms while the timers are enabled.
        /// </summary>
        private void tmrStatus_Tick(object sender, EventArgs e)
        {
            UpdateDeviceInfo();
        }

        /// <summary>
        /// tmrAxis gets no Interval in InitializeComponent, so it ticks at the Windows Forms
        /// default of 100 ms.
        /// </summary>
        private void tmrAxis_Tick(object sender, EventArgs e)
        {
            UpdateDeviceAxis();
        }

        /// <summary>
        /// btnOK already has DialogResult.OK set in InitializeComponent, so the assignment here
        /// repeats it; what this handler adds is stopping the timers.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            EnableTimers(false);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Closing by any path stops the timers so that no tick touches the device after the dialog
        /// is gone.
        /// </summary>
        private void DeviceStatus_FormClosing(object sender, FormClosingEventArgs e)
        {
            EnableTimers(false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposing components disposes tmrStatus and tmrAxis, which were created inside it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The axis and temperature labels start with placeholder text that the UpdateDeviceAxis
        /// call in Load replaces. Only tmrStatus gets an interval here, and both timers start
        /// disabled until Load enables them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labTemp = new System.Windows.Forms.Label();
            this.labZ = new System.Windows.Forms.Label();
            this.labY = new System.Windows.Forms.Label();
            this.labX = new System.Windows.Forms.Label();
            this.tmrStatus = new System.Windows.Forms.Timer(this.components);
            this.tmrAxis = new System.Windows.Forms.Timer(this.components);
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.lstDetail = new Valdevia.StatusList();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(276, 283);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "Ok";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.labTemp);
            this.groupBox2.Controls.Add(this.labZ);
            this.groupBox2.Controls.Add(this.labY);
            this.groupBox2.Controls.Add(this.labX);
            this.groupBox2.Location = new System.Drawing.Point(12, 261);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(255, 62);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Accelerometer Axis Check";
            // 
            // labTemp
            // 
            this.labTemp.AutoSize = true;
            this.labTemp.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labTemp.Location = new System.Drawing.Point(6, 36);
            this.labTemp.Name = "labTemp";
            this.labTemp.Size = new System.Drawing.Size(150, 20);
            this.labTemp.TabIndex = 25;
            this.labTemp.Text = "Temperature: 25c";
            // 
            // labZ
            // 
            this.labZ.AutoSize = true;
            this.labZ.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labZ.Location = new System.Drawing.Point(170, 16);
            this.labZ.Name = "labZ";
            this.labZ.Size = new System.Drawing.Size(72, 20);
            this.labZ.TabIndex = 24;
            this.labZ.Text = "X: -1.5g";
            // 
            // labY
            // 
            this.labY.AutoSize = true;
            this.labY.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labY.Location = new System.Drawing.Point(88, 16);
            this.labY.Name = "labY";
            this.labY.Size = new System.Drawing.Size(72, 20);
            this.labY.TabIndex = 23;
            this.labY.Text = "X: -1.5g";
            // 
            // labX
            // 
            this.labX.AutoSize = true;
            this.labX.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labX.Location = new System.Drawing.Point(6, 16);
            this.labX.Name = "labX";
            this.labX.Size = new System.Drawing.Size(72, 20);
            this.labX.TabIndex = 22;
            this.labX.Text = "X: -1.5g";
            //
            // tmrStatus
            //
            this.tmrStatus.Interval = 2000;
            this.tmrStatus.Tick += new System.EventHandler(this.tmrStatus_Tick);
            //
            // tmrAxis
            //
            this.tmrAxis.Tick += new System.EventHandler(this.tmrAxis_Tick);            
            //
            // groupBox3
            //
            this.groupBox3.Controls.Add(this.lstDetail);
            this.groupBox3.Location = new System.Drawing.Point(12, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(339, 247);
            this.groupBox3.TabIndex = 25;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Information";
            //
            // lstDetail
            //
            this.lstDetail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lstDetail.Location = new System.Drawing.Point(3, 16);
            this.lstDetail.Name = "lstDetail";
            this.lstDetail.Size = new System.Drawing.Size(333, 228);
            this.lstDetail.TabIndex = 0;
            //
            // DeviceStatus
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(365, 331);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceStatus";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device Information";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeviceStatus_FormClosing);
            this.Load += new System.EventHandler(this.DeviceStatus_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
