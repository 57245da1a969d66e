/*
 * Shows a fixed-size modal dialog that either asks for an existing device password or collects a
 * new one, with the mode chosen by SetGetPassword. The caller sets the public fields before
 * showing the form and Passwd_Load copies them into the controls. Each TextChanged handler calls
 * EnableOK, which keeps OK enabled only for acceptable input. btnOK_Click copies the typed entry
 * back into Password and DisablePassword.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Valdevia
{
	/// <summary>
	/// Summary description for Passwd.
	/// </summary>
	public class Passwd : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.TextBox txtVerify;
		private System.Windows.Forms.CheckBox chkDisable;
		private System.Windows.Forms.Label labVerify;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Used for both input and output: it is loaded into the password box on load, and it is
		/// replaced with the typed text only when OK is clicked. Cancel leaves it unchanged.
		/// </summary>
		public string Password = "";
		public bool DisablePassword = false;
		/// <summary>
		/// Only used in enter mode; in set mode the checkbox is always hidden and unchecked.
		/// </summary>
		public bool ShowDisablePassword = true;
		/// <summary>
		/// Read by Passwd_Load and EnableOK, so set it before showing the form; true selects
		/// new-password mode with a verify box.
		/// </summary>
		public bool SetGetPassword = false;

		public Passwd()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Password = this.txtPassword.Text;
			DisablePassword = this.chkDisable.Checked;		
			this.DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void Passwd_Load(object sender, System.EventArgs e)
		{
			if(SetGetPassword)
			{
				this.label1.Text = "Please enter the new device password below.";
				this.txtVerify.Visible = true;
				this.labVerify.Visible = true;
				// chkDisable and labVerify sit at almost the same spot, so each branch shows
				// exactly one of them.
				this.chkDisable.Visible = false;
				this.chkDisable.Checked = false;
			}
			else
			{
				this.label1.Text = "This device is password protected, please enter the password below.";
				this.txtVerify.Visible = false;
				this.labVerify.Visible = false;
				this.chkDisable.Visible = ShowDisablePassword;
				this.chkDisable.Checked = DisablePassword;
			}
			toolTip1.SetToolTip(chkDisable,"Checking this box will disable password protection on the device.");
					
			// In set mode a preloaded Password leaves OK disabled until the same text is typed
			// into the empty verify box.
			this.txtPassword.Text = Password;

			EnableOK();
			this.txtPassword.Focus();
		}

		private void EnableOK()
		{
			// For example, in set mode with password "ab" and verify "a", OK is disabled; it is
			// enabled once verify becomes "ab".
			if(this.txtPassword.Text == "")
			{
				this.btnOK.Enabled = false;
			}
			else
			{			
				if(SetGetPassword)
				{				
					if(this.txtPassword.Text == this.txtVerify.Text)
					{
						this.btnOK.Enabled = true;
					}
					else
					{
						this.btnOK.Enabled = false;
					}
				}
				else
				{
					this.btnOK.Enabled = true;
				}
			}
		}

		private void txtPassword_TextChanged(object sender, System.EventArgs e)
		{
			EnableOK();
		}

		private void txtVerify_TextChanged(object sender, System.EventArgs e)
		{
			EnableOK();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.txtVerify = new System.Windows.Forms.TextBox();
			this.chkDisable = new System.Windows.Forms.CheckBox();
			this.labVerify = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(16, 107);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(73, 25);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(95, 107);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(73, 25);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(5, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(178, 38);
			this.label1.TabIndex = 3;
			this.label1.Text = "This device is password protected, please enter the password below.";
			// 
			// txtVerify
			// 
			this.txtVerify.Location = new System.Drawing.Point(78, 76);
			this.txtVerify.MaxLength = 16;
			this.txtVerify.Name = "txtVerify";
			this.txtVerify.Size = new System.Drawing.Size(78, 20);
			this.txtVerify.TabIndex = 1;
			this.txtVerify.UseSystemPasswordChar = true;
			this.txtVerify.TextChanged += new System.EventHandler(this.txtVerify_TextChanged);
			// 
			// chkDisable
			// 
			this.chkDisable.AutoSize = true;
			this.chkDisable.Location = new System.Drawing.Point(42, 79);
			this.chkDisable.Name = "chkDisable";
			this.chkDisable.Size = new System.Drawing.Size(110, 17);
			this.chkDisable.TabIndex = 17;
			this.chkDisable.Text = "Disable Password";
			this.chkDisable.UseVisualStyleBackColor = true;
			// 
			// labVerify
			// 
			this.labVerify.AutoSize = true;
			this.labVerify.Location = new System.Drawing.Point(39, 79);
			this.labVerify.Name = "labVerify";
			this.labVerify.Size = new System.Drawing.Size(36, 13);
			this.labVerify.TabIndex = 21;
			this.labVerify.Text = "Verify:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(78, 50);
			this.txtPassword.MaxLength = 16;
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new System.Drawing.Size(78, 20);
			this.txtPassword.TabIndex = 0;
			this.txtPassword.UseSystemPasswordChar = true;
			this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(19, 53);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 13);
			this.label3.TabIndex = 19;
			this.label3.Text = "Password:";
			// 
			// Passwd
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(187, 140);
			this.Controls.Add(this.txtVerify);
			this.Controls.Add(this.chkDisable);
			this.Controls.Add(this.labVerify);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Passwd";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Device Password";
			this.Load += new System.EventHandler(this.Passwd_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
