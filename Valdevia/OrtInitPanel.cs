/*
 * Holds the orientation measurement's options: a stable time box on the settings tab and, on the
 * alerts tab, an alert checkbox, a six-axis dropdown and a picture of the chosen axis. Callers
 * load values through SetSettings and SetAlerts and read them through GetSettings and GetAlerts.
 * The dropdown has no items until SetAlerts fills it. Edits on the three controls go to the
 * inherited handlers cancel_validate_control and validate_control. ValidateAlerts enables the
 * dropdown and picture only while the alert is checked, and shows the image for the selected
 * index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ObdaLin;
using static Dormelia.ttr;

namespace Valdevia
{
	public class OrtInitPanel : MeasurementPanel
	{
		private System.Windows.Forms.Label label49;
		private ObdaLin.ValidTextBox ORT_txtStable;
		private System.Windows.Forms.Label label50;
		private System.Windows.Forms.ComboBox ORT_comCorrectOrt;
		private System.Windows.Forms.CheckBox ORT_chkAlert;
		private System.Windows.Forms.PictureBox pctOrt;

		#region Windows Form Designer generated code
        
        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.label49 = new System.Windows.Forms.Label();
			this.ORT_txtStable = new ObdaLin.ValidTextBox();
			this.label50 = new System.Windows.Forms.Label();
			this.ORT_comCorrectOrt = new System.Windows.Forms.ComboBox();
			this.ORT_chkAlert = new System.Windows.Forms.CheckBox();
			this.pctOrt = new System.Windows.Forms.PictureBox();
			this.tabSettings.SuspendLayout();
			this.tabPageSettings.SuspendLayout();
			this.tabPageAlerts.SuspendLayout();
			this.pnlMeasurement.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pctOrt)).BeginInit();
			this.SuspendLayout();
			// 
			// tabSettings
			// 
			this.tabSettings.TabIndex = 0;
			// 
			// tabPageSettings
			// 
			this.tabPageSettings.Controls.Add(this.label49);
			this.tabPageSettings.Controls.Add(this.ORT_txtStable);
			this.tabPageSettings.Controls.Add(this.label50);
			this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
			this.tabPageSettings.Size = new System.Drawing.Size(352, 213);
			// 
			// tabPageAlerts
			// 
			this.tabPageAlerts.Controls.Add(this.pctOrt);
			this.tabPageAlerts.Controls.Add(this.ORT_comCorrectOrt);
			this.tabPageAlerts.Controls.Add(this.ORT_chkAlert);
			this.tabPageAlerts.Location = new System.Drawing.Point(4, 23);
			this.tabPageAlerts.Size = new System.Drawing.Size(352, 213);
			// 
			// tabPageMeasurements
			// 
			this.tabPageMeasurements.Location = new System.Drawing.Point(4, 23);
			this.tabPageMeasurements.Size = new System.Drawing.Size(352, 213);
			// 
			// label49
			// 
			this.label49.AutoSize = true;
			this.label49.Location = new System.Drawing.Point(86, 88);
			this.label49.Name = "label49";
			this.label49.Size = new System.Drawing.Size(40, 13);
			this.label49.TabIndex = 40;
			this.label49.Text = "Stable:";
			// 
			// ORT_txtStable
			// 
			this.ORT_txtStable.BackColor = System.Drawing.SystemColors.Window;
			this.ORT_txtStable.BlankValid = true;
			this.ORT_txtStable.Location = new System.Drawing.Point(132, 85);
			this.ORT_txtStable.Name = "ORT_txtStable";
			this.ORT_txtStable.Size = new System.Drawing.Size(55, 20);
			this.ORT_txtStable.TabIndex = 0;
			this.ORT_txtStable.Text = "0";
			this.ORT_txtStable.Value = 0;
			this.ORT_txtStable.ValueMax = 0;
			this.ORT_txtStable.ValueMaxEnable = false;
			this.ORT_txtStable.ValueMin = 0;
			this.ORT_txtStable.ValueMinEnable = false;
			this.ORT_txtStable.ValuePlaces = 2;
			// 
			// label50
			// 
			this.label50.AutoSize = true;
			this.label50.Location = new System.Drawing.Point(193, 88);
			this.label50.Name = "label50";
			this.label50.Size = new System.Drawing.Size(12, 13);
			this.label50.TabIndex = 39;
			this.label50.Text = "s";
			// 
			// ORT_comCorrectOrt
			// 
			this.ORT_comCorrectOrt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ORT_comCorrectOrt.FormattingEnabled = true;
			this.ORT_comCorrectOrt.Location = new System.Drawing.Point(202, 8);
			this.ORT_comCorrectOrt.Name = "ORT_comCorrectOrt";
			this.ORT_comCorrectOrt.Size = new System.Drawing.Size(53, 21);
			this.ORT_comCorrectOrt.TabIndex = 1;
			// 
			// ORT_chkAlert
			// 
			this.ORT_chkAlert.AutoSize = true;
			this.ORT_chkAlert.Location = new System.Drawing.Point(82, 10);
			this.ORT_chkAlert.Name = "ORT_chkAlert";
			this.ORT_chkAlert.Size = new System.Drawing.Size(114, 17);
			this.ORT_chkAlert.TabIndex = 0;
			this.ORT_chkAlert.Text = "Correct Orientation";
			this.ORT_chkAlert.UseVisualStyleBackColor = true;
			// 
			// pctOrt
			// 
			this.pctOrt.BackColor = System.Drawing.SystemColors.Control;
			this.pctOrt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pctOrt.Location = new System.Drawing.Point(83, 35);
			this.pctOrt.Name = "pctOrt";
			this.pctOrt.Size = new System.Drawing.Size(172, 172);
			this.pctOrt.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pctOrt.TabIndex = 30;
			this.pctOrt.TabStop = false;
			// 
			// OrtInitPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "OrtInitPanel";
			this.tabSettings.ResumeLayout(false);
			this.tabPageSettings.ResumeLayout(false);
			this.tabPageSettings.PerformLayout();
			this.tabPageAlerts.ResumeLayout(false);
			this.tabPageAlerts.PerformLayout();
			this.pnlMeasurement.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pctOrt)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	
		#region 'Structors.'

		private System.ComponentModel.IContainer components = null;
		public OrtInitPanel() : this("OrtInitPanel")
		{
		}

		public OrtInitPanel(string Name) : base(Name)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			UpdateNoPanel();

			ORT_txtStable.Validating += new System.ComponentModel.CancelEventHandler(cancel_validate_control);
			ORT_chkAlert.Click += new System.EventHandler(validate_control);
			ORT_comCorrectOrt.SelectedIndexChanged += new System.EventHandler(validate_control);
		}
		#endregion

		#region 'Methods.'

		#region 'Public.'

		public void SetSettings( double Stable)
		{
			ORT_txtStable.InitValues(Stable, true, 0.01, 2.5, true, true, Properties.Resources.Init_DataRecorder_ORT_Set_Stable, "Stable");
			// Once real values are loaded, an empty stable field stops counting as valid, though
			// the designer allowed it blank.
			ORT_txtStable.BlankValid = false;
			ValidateParameters();
		}
		public void GetSettings(out double Stable)
		{
			Stable = ORT_txtStable.Value;
		}
		public void SetAlerts(bool AlertEnable, DeviceOrientation Ort)
		{
			ORT_chkAlert.Checked = AlertEnable;

			ORT_comCorrectOrt.Items.Clear();
			// The position of each string is the index shared by OrtIdx, IdxOrt and UpdateOrtPic:
			// 0 X+, 1 X-, 2 Y+, 3 Y-, 4 Z+, 5 Z-.
			ORT_comCorrectOrt.Items.AddRange(new object[] { 
				"X+",
				"X-",
				"Y+",
				"Y-",
				"Z+",
				"Z-"});

			// Changing SelectedIndex raises SelectedIndexChanged, so validate_control runs here as
			// well.
			ORT_comCorrectOrt.SelectedIndex = OrtIdx(Ort);

			ORT_chkAlert.Tag = new string[] {Properties.Resources.Init_DataRecorder_ORT_Alert_Enable, "Correct Orientation"};
			ORT_comCorrectOrt.Tag = new string[] {Properties.Resources.Init_DataRecorder_ORT_Alert_Correct, "Correct Orientation"};
			pctOrt.Tag = new string[] {Properties.Resources.Init_DataRecorder_ORT_Alert_Correct, "Correct Orientation"};

			ValidateParameters();
		}
		public void GetAlertEnable(out bool AlertEnable)
		{
			AlertEnable = ORT_chkAlert.Checked;
		}
		public void GetAlertParameters(out DeviceOrientation Ort)
		{
			Ort = IdxOrt(ORT_comCorrectOrt.SelectedIndex);
		}
		public void GetAlerts(out bool AlertEnable, out DeviceOrientation Ort)
		{
			GetAlertEnable(out AlertEnable);
			GetAlertParameters(out Ort);
		}

		#endregion

		#region 'Private.'

		/// <summary>
		/// Flags are tested in a fixed order, so the first set flag wins; YNegative alone gives 3.
		/// If no flag is set the result falls back to 0 (X+).
		/// </summary>
		private int OrtIdx(DeviceOrientation ort)
		{
			if (ort.XPositive)
				return 0;
			else if (ort.XNegative)
				return 1;
			else if (ort.YPositive)
				return 2;
			else if (ort.YNegative)
				return 3;
			else if (ort.ZPositive)
				return 4;
			else if (ort.ZNegative)
				return 5;

			return 0;
		}
		/// <summary>
		/// An index outside 0 to 5, such as -1 with nothing selected, returns the new orientation
		/// with no flag set.
		/// </summary>
		private DeviceOrientation IdxOrt(int idx)
		{
			DeviceOrientation ort = new DeviceOrientation();
			switch (idx)
			{
				case 0:
					ort.XPositive = true; break;
				case 1:
					ort.XNegative = true; break;
				case 2:
					ort.YPositive = true; break;
				case 3:
					ort.YNegative = true; break;
				case 4:
					ort.ZPositive = true; break;
				case 5:
					ort.ZNegative = true; break;
			}
			return ort;
		}
		/// <summary>
		/// Any value outside 0 to 5, such as the -1 passed by ValidateAlerts, clears the image.
		/// </summary>
		private void UpdateOrtPic(int ort)
		{
			switch (ort)
			{
				case 0:
					pctOrt.Image = Properties.Resources.OrtXP;
					break;
				case 1:
					pctOrt.Image = Properties.Resources.OrtXN;
					break;
				case 2:
					pctOrt.Image = Properties.Resources.OrtYP;
					break;
				case 3:
					pctOrt.Image = Properties.Resources.OrtYN;
					break;
				case 4:
					pctOrt.Image = Properties.Resources.OrtZP;
					break;
				case 5:
					pctOrt.Image = Properties.Resources.OrtZN;
					break;
				default:
					pctOrt.Image = null;
					break;
			}
		}

		#endregion

		#region 'Protected.'

		protected override void EnableDisable(bool enable)
		{
			// Only disabling refreshes the alert controls; enabling leaves their state as it was.
			if (!enable)
				ValidateAlerts();
		}
		protected override bool ValidateSettings()
		{
			return ORT_txtStable.ValueValid;
		}
		protected override bool ValidateAlerts()
		{
			ORT_comCorrectOrt.Enabled = ORT_chkAlert.Checked;
			pctOrt.Enabled = ORT_chkAlert.Checked;
			// If the checkbox itself is disabled, the picture stays disabled and blank even when
			// the box is checked.
			if (!ORT_chkAlert.Enabled)
				pctOrt.Enabled = false;

			if (pctOrt.Enabled)
			{
				UpdateOrtPic(ORT_comCorrectOrt.SelectedIndex);
			}
			else
			{
				UpdateOrtPic(-1);
			}
			// The alert controls have no invalid state; this method only syncs enabling and the
			// picture.
			return true;
		}

		#endregion

		#endregion
	}
}
