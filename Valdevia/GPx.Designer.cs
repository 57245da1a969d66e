namespace Valdevia
{
    partial class GPx
    {
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Initialize;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Download;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Status;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Stream;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Erase;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Protect;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Protect_SetPassword;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Protect_RemovePassword;

        private System.Windows.Forms.ToolStripButton tsBtn_Init;
        private System.Windows.Forms.ToolStripButton tsBtn_Download;
        private System.Windows.Forms.ToolStripButton tsBtn_Status;
        private System.Windows.Forms.ToolStripButton tsBtn_Stream;

        private void InitializeComponent()
        {
            this.tsMen_Device_Initialize = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device_Download = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device_Status = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device_Stream = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device_Erase = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device_Protect = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device_Protect_SetPassword = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device_Protect_RemovePassword = new System.Windows.Forms.ToolStripMenuItem();

            this.tsBtn_Init = new System.Windows.Forms.ToolStripButton();
            this.tsBtn_Download = new System.Windows.Forms.ToolStripButton();
            this.tsBtn_Status = new System.Windows.Forms.ToolStripButton();
            this.tsBtn_Stream = new System.Windows.Forms.ToolStripButton();

            this.stattmr = new System.Windows.Forms.Timer();

            this.mDeviceMenu = new System.Collections.Generic.List<System.Windows.Forms.ToolStripItem>();
            this.mDeviceMenu.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsMen_Device_Initialize,
                this.tsMen_Device_Download,
                this.tsMen_Device_Status,
		        this.tsMen_Device_Stream,
                this.tsMen_Device_Erase,
                this.tsMen_Device_Protect});

            this.mDeviceToolBar = new System.Collections.Generic.List<System.Windows.Forms.ToolStripItem>();
            this.mDeviceToolBar.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.tsBtn_Init,
                this.tsBtn_Download,
                this.tsBtn_Status,
                this.tsBtn_Stream});

            //
            // tsBtn_Init
            //
            this.tsBtn_Init.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtn_Init.ImageTransparentColor = System.Drawing.Color.White;
            this.tsBtn_Init.Name = "tsBtn_Init";
            this.tsBtn_Init.Text = "Initialize Device";
            this.tsBtn_Init.ToolTipText = "Initialize Device";
            this.tsBtn_Init.Image = global::Valdevia.Properties.Resources.Init_Device;
            this.tsBtn_Init.Click += new System.EventHandler(this.ts_Device_Initialize_Click);
            //
            // tsBtn_Download
            //
            this.tsBtn_Download.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtn_Download.ImageTransparentColor = System.Drawing.Color.White;
            this.tsBtn_Download.Name = "tsBtn_Download";
            this.tsBtn_Download.Text = "Download Device";
            this.tsBtn_Download.ToolTipText = "Download Device";
            this.tsBtn_Download.Image = global::Valdevia.Properties.Resources.Download_Device;
            this.tsBtn_Download.Click += new System.EventHandler(this.ts_Device_Download_Click);
            //
            // tsBtn_Status
            //
            this.tsBtn_Status.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtn_Status.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.tsBtn_Status.Name = "tsBtn_Status";
            this.tsBtn_Status.Text = "Device Status";
            this.tsBtn_Status.ToolTipText = "Device Status";
            this.tsBtn_Status.Image = global::Valdevia.Properties.Resources.Device_Info;
            this.tsBtn_Status.Click += new System.EventHandler(this.ts_Device_Status_Click);
            //
            // tsBtn_Stream
            //
            this.tsBtn_Stream.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtn_Stream.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.tsBtn_Stream.Name = "tsBtn_Stream";
            this.tsBtn_Stream.Text = "Real Time Data Capture";
            this.tsBtn_Stream.ToolTipText = "Real Time Data Capture";
            this.tsBtn_Stream.Image = global::Valdevia.Properties.Resources.Stream;
            this.tsBtn_Stream.Click += new System.EventHandler(this.ts_Stream_Click);
            //
            // tsMen_Device_Initialize
            //
            this.tsMen_Device_Initialize.Name = "tsMen_Device_Initialize";
            this.tsMen_Device_Initialize.Text = "Initialize";
            this.tsMen_Device_Initialize.Image = Valdevia.Properties.Resources.Init_Device;
            this.tsMen_Device_Initialize.Click += new System.EventHandler(this.ts_Device_Initialize_Click);
            //
            // tsMen_Device_Download
            //
            this.tsMen_Device_Download.Name = "tsMen_Device_Download";
            this.tsMen_Device_Download.Text = "Download";
            this.tsMen_Device_Download.Image = Valdevia.Properties.Resources.Download_Device;
            this.tsMen_Device_Download.Click += new System.EventHandler(this.ts_Device_Download_Click);
            //
            // tsMen_Device_Status
            //
            this.tsMen_Device_Status.Name = "tsMen_Device_Status";
            this.tsMen_Device_Status.Text = "Status";
            this.tsMen_Device_Status.Image = Valdevia.Properties.Resources.Device_Info;
            this.tsMen_Device_Status.Click += new System.EventHandler(this.ts_Device_Status_Click);
            //
            // tsMen_Device_Stream
            //
            this.tsMen_Device_Stream.Name = "tsMen_Device_Stream";
            this.tsMen_Device_Stream.Text = "Real Time Data Capture";
            this.tsMen_Device_Stream.Image = Valdevia.Properties.Resources.Stream;
            this.tsMen_Device_Stream.Click += new System.EventHandler(this.ts_Stream_Click);
            //
            // tsMen_Device_Erase
            //
            this.tsMen_Device_Erase.Name = "tsMen_Device_Erase";
            this.tsMen_Device_Erase.Text = "Erase";
            this.tsMen_Device_Erase.Click += new System.EventHandler(this.tsMen_Device_Erase_Click);
            //
            // tsMen_Device_Protect
            //
            this.tsMen_Device_Protect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMen_Device_Protect_SetPassword,this.tsMen_Device_Protect_RemovePassword});
            this.tsMen_Device_Protect.Name = "tsMen_Device_Protect";
            this.tsMen_Device_Protect.Text = "Protect";
            //
            // tsMen_Device_Protect_SetPassword
            //
            this.tsMen_Device_Protect_SetPassword.Name = "tsMen_Device_Protect_SetPassword";
            this.tsMen_Device_Protect_SetPassword.Text = "Set Password";
            this.tsMen_Device_Protect_SetPassword.Click += new System.EventHandler(this.tsMen_Device_Protect_SetPassword_Click);
            //
            // tsMen_Device_Protect_RemovePassword
            //
            this.tsMen_Device_Protect_RemovePassword.Name = "tsMen_Device_Protect_RemovePassword";
            this.tsMen_Device_Protect_RemovePassword.Text = "Remove Password";
            this.tsMen_Device_Protect_RemovePassword.Click += new System.EventHandler(this.tsMen_Device_Protect_RemovePassword_Click);


            this.stattmr.Interval = StatusInterval;
            this.stattmr.Enabled = false;
            this.stattmr.Tick += new System.EventHandler(this.stattmr_Tick);
        }
    }
}
