/*
 * Provides the alerts page of a temperature measurement panel with a high and a low threshold,
 * each switched on by its own checkbox. The caller loads values with SetAlerts, which configures
 * the value boxes and then calls the base class's ValidateParameters. ValidateAlerts ties each
 * box's Enabled state to its checkbox and reports whether every enabled box holds a valid value.
 * GetAlerts reads the checkbox states and values back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ObdaLin;
using Valdevia.Properties;

namespace Valdevia
{
	/// <summary>
	/// Summary description for TempInitPanel.
	/// </summary>
	public class TempInitPanel : ObdaLin.MeasurementPanel
	{
		private System.Windows.Forms.Label labTH;
		private ObdaLin.ValidTextBox TEMP_txtAlertHigh;
		private System.Windows.Forms.CheckBox TEMP_chkAlertHigh;
		private ObdaLin.ValidTextBox TEMP_txtAlertLow;
		private System.Windows.Forms.CheckBox TEMP_chkAlertLow;
		private System.Windows.Forms.Label labTL;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public TempInitPanel() : this("TempInitPanel")
		{			
		}

		public TempInitPanel(string Name) : base(Name)
		{				
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			UpdateNoPanel();
			// Replaces the designer's placeholder unit text with the Celsius symbol.
			labTH.Text = "°C";
			labTL.Text = "°C";
			// Checkbox clicks and text box Validating events are wired to validate_control and
			// cancel_validate_control.
			TEMP_chkAlertHigh.Click  += new System.EventHandler(this.validate_control);
			TEMP_chkAlertLow.Click += new System.EventHandler(this.validate_control);
			TEMP_txtAlertHigh.Validating +=	new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);
			TEMP_txtAlertLow.Validating += new System.ComponentModel.CancelEventHandler(this.cancel_validate_control);
		}

		public void SetSettings()
		{
			ValidateParameters();
		}
		/// <summary>
		/// Empty; alert values are read back through GetAlerts instead.
		/// </summary>
		public void GetSettings()
		{
		
		}

		public void SetAlerts(
			bool HighEnable,
			bool LowEnable,
			double HighValue,
			double LowValue)
		{
			this.TEMP_chkAlertHigh.Checked = HighEnable;
			this.TEMP_chkAlertLow.Checked = LowEnable;
			// Both boxes get the same -40 and 100 arguments, and nothing in this class compares
			// the high value with the low value.
			this.TEMP_txtAlertHigh.InitValues(HighValue, true, -40.00D, 100D, true, true, Resources.Init_DataRecorder_TEMP_Alert_High, "High");
			this.TEMP_txtAlertLow.InitValues(LowValue, true, -40.00D, 100D, true, true, Resources.Init_DataRecorder_TEMP_Alert_Low, "Low");				
			// Set after InitValues, this overrides the designer's BlankValid = true, so a blank
			// threshold no longer counts as valid.
			this.TEMP_txtAlertHigh.BlankValid=false;
			this.TEMP_txtAlertLow.BlankValid=false;
			// Each Tag pairs a resource string with the same "High" or "Low" key that was passed
			// to the matching box's InitValues.
			this.TEMP_chkAlertHigh.Tag=new string[] {Resources.Init_DataRecorder_TEMP_Alert_HighEnable,"High"};
			this.TEMP_chkAlertLow.Tag=new string[] {Resources.Init_DataRecorder_TEMP_Alert_LowEnable,"Low"};
			ValidateParameters();
		}
		public void GetAlertEnable(
			out bool HighEnable,
			out bool LowEnable)
		{
			HighEnable = this.TEMP_chkAlertHigh.Checked;
			LowEnable = this.TEMP_chkAlertLow.Checked;
		}
		public void GetAlertParameters(
			out double HighValue,
			out double LowValue)
		{
			// Values are returned even for a disabled alert, so callers should check
			// GetAlertEnable before using them.
			HighValue = this.TEMP_txtAlertHigh.Value;
			LowValue = this.TEMP_txtAlertLow.Value;
		}
		public void GetAlerts(
			out bool HighEnable,
			out bool LowEnable,
			out double HighValue,
			out double LowValue)
		{
			GetAlertEnable(out HighEnable,out LowEnable);
			GetAlertParameters(out HighValue,out LowValue);
		}

		protected override bool ValidateSettings()
		{
			// Always passes, so only alert values can make validation fail.
			return true;
		}

		protected override bool ValidateAlerts()
		{
			bool ret = true;
			// Check controls 
			this.TEMP_txtAlertHigh.Enabled = this.TEMP_chkAlertHigh.Checked;
			this.TEMP_txtAlertLow.Enabled = this.TEMP_chkAlertLow.Checked;
			// Check TEMP_txtAlertHigh
			if(this.TEMP_txtAlertHigh.Enabled)
			{
				if(!this.TEMP_txtAlertHigh.ValueValid) ret = false;
			}
			// Check TEMP_txtAlertLow
			if(this.TEMP_txtAlertLow.Enabled)
			{
				if(!this.TEMP_txtAlertLow.ValueValid) ret = false;
			}
			return ret;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labTH = new System.Windows.Forms.Label();
			this.TEMP_txtAlertHigh = new ObdaLin.ValidTextBox();
			this.TEMP_chkAlertHigh = new System.Windows.Forms.CheckBox();
			this.TEMP_txtAlertLow = new ObdaLin.ValidTextBox();
			this.TEMP_chkAlertLow = new System.Windows.Forms.CheckBox();
			this.labTL = new System.Windows.Forms.Label();
			this.tabSettings.SuspendLayout();
			this.tabPageAlerts.SuspendLayout();
			this.pnlMeasurement.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabSettings
			// 
			this.tabSettings.TabIndex = 0;
			// 
			// tabPageSettings
			// 
			this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
			this.tabPageSettings.Size = new System.Drawing.Size(352, 213);
			// 
			// tabPageAlerts
			// 
			this.tabPageAlerts.Controls.Add(this.TEMP_txtAlertLow);
			this.tabPageAlerts.Controls.Add(this.TEMP_chkAlertLow);
			this.tabPageAlerts.Controls.Add(this.labTL);
			this.tabPageAlerts.Controls.Add(this.TEMP_txtAlertHigh);
			this.tabPageAlerts.Controls.Add(this.TEMP_chkAlertHigh);
			this.tabPageAlerts.Controls.Add(this.labTH);
			this.tabPageAlerts.Location = new System.Drawing.Point(4, 23);
			this.tabPageAlerts.Size = new System.Drawing.Size(352, 213);
			// 
			// tabPageMeasurements
			// 
			this.tabPageMeasurements.Location = new System.Drawing.Point(4, 23);
			this.tabPageMeasurements.Size = new System.Drawing.Size(352, 213);
			// 
			// labTH
			// 
			this.labTH.AutoSize = true;
			this.labTH.Location = new System.Drawing.Point(192, 64);
			this.labTH.Name = "labTH";
			this.labTH.Size = new System.Drawing.Size(12, 13);
			this.labTH.TabIndex = 45;
			this.labTH.Text = "s";
			// 
			// TEMP_txtAlertHigh
			// 
			this.TEMP_txtAlertHigh.BackColor = System.Drawing.SystemColors.Window;
			this.TEMP_txtAlertHigh.BlankValid = true;
			this.TEMP_txtAlertHigh.Location = new System.Drawing.Point(135, 61);
			this.TEMP_txtAlertHigh.Name = "TEMP_txtAlertHigh";
			this.TEMP_txtAlertHigh.Size = new System.Drawing.Size(55, 20);
			this.TEMP_txtAlertHigh.TabIndex = 1;
			this.TEMP_txtAlertHigh.Text = "0";
			this.TEMP_txtAlertHigh.Value = 0;
			this.TEMP_txtAlertHigh.ValueMax = 0;
			this.TEMP_txtAlertHigh.ValueMaxEnable = false;
			this.TEMP_txtAlertHigh.ValueMin = 0;
			this.TEMP_txtAlertHigh.ValueMinEnable = false;
			this.TEMP_txtAlertHigh.ValuePlaces = 2;
			// 
			// TEMP_chkAlertHigh
			// 
			this.TEMP_chkAlertHigh.AutoSize = true;
			this.TEMP_chkAlertHigh.Location = new System.Drawing.Point(81, 63);
			this.TEMP_chkAlertHigh.Name = "TEMP_chkAlertHigh";
			this.TEMP_chkAlertHigh.Size = new System.Drawing.Size(48, 17);
			this.TEMP_chkAlertHigh.TabIndex = 0;
			this.TEMP_chkAlertHigh.Text = "High";
			this.TEMP_chkAlertHigh.UseVisualStyleBackColor = true;
			// 
			// TEMP_txtAlertLow
			// 
			this.TEMP_txtAlertLow.BackColor = System.Drawing.SystemColors.Window;
			this.TEMP_txtAlertLow.BlankValid = true;
			this.TEMP_txtAlertLow.Location = new System.Drawing.Point(135, 87);
			this.TEMP_txtAlertLow.Name = "TEMP_txtAlertLow";
			this.TEMP_txtAlertLow.Size = new System.Drawing.Size(55, 20);
			this.TEMP_txtAlertLow.TabIndex = 3;
			this.TEMP_txtAlertLow.Text = "0";
			this.TEMP_txtAlertLow.Value = 0;
			this.TEMP_txtAlertLow.ValueMax = 0;
			this.TEMP_txtAlertLow.ValueMaxEnable = false;
			this.TEMP_txtAlertLow.ValueMin = 0;
			this.TEMP_txtAlertLow.ValueMinEnable = false;
			this.TEMP_txtAlertLow.ValuePlaces = 2;
			// 
			// TEMP_chkAlertLow
			// 
			this.TEMP_chkAlertLow.AutoSize = true;
			this.TEMP_chkAlertLow.Location = new System.Drawing.Point(81, 89);
			this.TEMP_chkAlertLow.Name = "TEMP_chkAlertLow";
			this.TEMP_chkAlertLow.Size = new System.Drawing.Size(46, 17);
			this.TEMP_chkAlertLow.TabIndex = 2;
			this.TEMP_chkAlertLow.Text = "Low";
			this.TEMP_chkAlertLow.UseVisualStyleBackColor = true;
			// 
			// labTL
			// 
			this.labTL.AutoSize = true;
			this.labTL.Location = new System.Drawing.Point(192, 90);
			this.labTL.Name = "labTL";
			this.labTL.Size = new System.Drawing.Size(12, 13);
			this.labTL.TabIndex = 48;
			this.labTL.Text = "s";
			// 
			// TempInitPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "TempInitPanel";
			this.tabSettings.ResumeLayout(false);
			this.tabPageAlerts.ResumeLayout(false);
			this.tabPageAlerts.PerformLayout();
			this.pnlMeasurement.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion		
	}
}
