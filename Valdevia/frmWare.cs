using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Collections.Specialized;
using PluginInterface;
using ObdaLin;
using System.Drawing.Text;

namespace Valdevia
{
    /// <summary>
    /// Main window and plugin host. It owns one device, one document and a set of tabbed viewers,
    /// and merges their menus and toolbars into its own.
    /// </summary>
    public class frmWare : Form, PluginInterface.IHost
    {

        public string[] args;        

        #region Main window controls
        private System.Windows.Forms.ToolStripPanel ts_Panel;
        private System.Windows.Forms.MenuStrip ts_MenuStrip;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File_Open;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File_MRU;
        private System.Windows.Forms.ToolStripSeparator tsSep_File_1;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File_Close;
        private System.Windows.Forms.ToolStripSeparator tsSep_File_2;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File_Save;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File_SaveAs;
        private System.Windows.Forms.ToolStripSeparator tsSep_File_3;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File_Export;
        private System.Windows.Forms.ToolStripSeparator tsSep_File_5;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File_PrintSummary;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File_PrintPreviewSummary;
        private System.Windows.Forms.ToolStripSeparator tsSep_File_4;
        private System.Windows.Forms.ToolStripMenuItem tsMen_File_Exit;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Connect;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Device_Disconnect;
        private System.Windows.Forms.ToolStripSeparator tsSep_Device_1;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Help;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Help_Manual;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Help_Manual_GP1;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Help_Manual_GP2;
        private System.Windows.Forms.ToolStripSeparator tsSep_Help_1;
        private System.Windows.Forms.ToolStripMenuItem tsMen_Help_About;
        private System.Windows.Forms.ToolStrip ts_ToolStrip;
        private System.Windows.Forms.ToolStripButton tsBtn_Connect;
        private System.Windows.Forms.ToolStripButton tsBtn_Disconnect;
        private System.Windows.Forms.ToolStripSeparator tsSep_Device;
        private System.Windows.Forms.ToolStripSeparator tsSep_Test;
        private System.Windows.Forms.ToolStripSeparator tsSep_Document;
        private System.Windows.Forms.ToolStripSeparator tsSep_View;
        private System.Windows.Forms.StatusStrip ts_StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel tsStat_Lab;
        ScrollPannel MainPanel;
        private System.Windows.Forms.Timer tmrLoad;
        private System.Windows.Forms.TabControl tabViewer;
        private System.Windows.Forms.Panel tabPanel;


        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frmWare
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 566);
            this.MinimumSize = new System.Drawing.Size(1024, 768);
            this.Name = "frmWare";
            this.Text = "Valdevia";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.frmWare_DragDrop);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmWare_FormClosing);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.frmWare_DragEnter);
            this.Load += new System.EventHandler(this.frmWare_Load);
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Created in MyInitializeComponent and owns tmrLoad, so the timer is disposed with the
        /// form.
        /// </summary>
        private IContainer components = null;

        // List to keep track of recently opened documents

        private List<string> mru = new List<string>();
        
        // List of document types

        private List<Type> mDocTypes = new List<Type>();

        // Keep track of objects in the GUI

        private IDevice mDevice = null;
        private IDocument mDocument = null;
        private IViewer mCurrentView = null;
        // The device specific menus and toolbars objects
        private List<ToolStripItem> mDeviceMenu = null;
        /// <summary>
        /// These lists hold exactly the items that were inserted, separators included, so they can
        /// be removed again by reference.
        /// </summary>
        private List<ToolStripItem> mDeviceToolBar = null;
        // The document specific menu and toolbar objects
        private ToolStripItem mDocumentMenu = null;
        private List<ToolStripItem> mDocumentToolBar = null;
        // The view specific menu and toolbar objects
        private ToolStripItem mViewerMenu = null;
        private List<ToolStripItem> mViewerToolBar = null;


        // Initialize form
        public frmWare()
        {
            InitializeComponent();
            MyInitializeComponent();

            args = Environment.GetCommandLineArgs();

            // Upgrade copies user settings from a previous version. Clearing and saving the flag
            // stops it running on later starts.
            if (Valdevia.Properties.Settings.Default.SettingsNeedUpgrade)
            {
                Valdevia.Properties.Settings.Default.Upgrade();
                Valdevia.Properties.Settings.Default.SettingsNeedUpgrade = false;
                Valdevia.Properties.Settings.Default.Save();
            }

            Utilities.LogToFile(string.Format("\n\nValdevia v{0} startup\n", Application.ProductVersion));

            LoadFormState();

            // Initialize MRU list

            StringCollection strings = Valdevia.Properties.Settings.Default.MRU;

            if (strings != null)
            {
                foreach (string val in strings)
                {
                    mru.Add(val);
                }
            }

            // Add known document types

            mDocTypes.Add(typeof(GP1EpochData));
            // Open_File_SNR tries the types on a file in this order.
            mDocTypes.Add(typeof(GPxStreamData));
            mDocTypes.Add(typeof(GP1Legacy.GP1EpochData));

        }

        public void DeviceConnectionChanged(bool con)
        {
            // On connect the device's menus and toolbar are merged in. mDevice must already be set
            // by DeviceConnect.
            if (con == true)
            {
                UpdateDeviceMenu(mDevice.GetDeviceMenu(), mDevice.GetDeviceToolBar());
            }
            else
            {
                UpdateDeviceMenu(null, null);
                mDevice = null;
                UpdateStatusBar("No device connected");
            }
            UpdateDeviceGUI();
        }

        public void DeviceStatusUpdate(string status)
        {
            UpdateStatusBar(status);
        }

        public bool PreNewDocument()
        {
            if (PromptSave() == false)
                return false;
            else
                return true;
        }

        public bool NewDocument(IDocument newdoc)
        {
            // Replaces the current document without asking; the save prompt belongs to
            // PreNewDocument.
            CloseDocument();
            mDocument = newdoc;
            mDocument.DocumentHost = this;
            SetFileGUI();
            return true;
        }

        private void DeviceDisconnect()
        {
            // This only asks the device to disconnect. mDevice is cleared when the device reports
            // back through DeviceConnectionChanged(false).
            if (mDevice != null)
                mDevice.DeviceDisconnect();
        }

        private void DeviceConnect(IDevice pDevice)
        {
            mDevice = pDevice;
            if (mDevice != null)
            {
                // The host is set before attaching so the device can call back into this form. An
                // open document is attached right away.
                mDevice.DeviceHost = this;
                if (mDocument != null)
                    mDevice.DocumentAttach(mDocument);
            }
        }

        #region Viewer

        public void AddView(IViewer view, string TabName)
        {

            TabPage tabPage = new TabPage();
            tabPage.Controls.Add(view.ViewerControl);
            tabPage.Name = "tab" + TabName;
            tabPage.Padding = new Padding(3);
            tabPage.TabIndex = 6;
            tabPage.Text = TabName;
            tabPage.UseVisualStyleBackColor = true;
            tabPage.Tag = view;
            view.ViewerControl.Dock = DockStyle.Fill;

            // The first view puts tabPanel over the branded background and becomes current here.
            // Later views become current only through tab selection.
            if (tabViewer.TabPages.Count == 0)
            {
                // Add tab panel control
                MainPanel.Controls.Add(tabPanel);
                mCurrentView = view;
                UpdateViewerMenu(mCurrentView.GetViewerMenu(), mCurrentView.GetViewerToolBar());
            }

            tabViewer.TabPages.Add(tabPage);

        }

        public void RemoveView(IViewer view)
        {
            // Mono's TabControl fails to remove the page that holds the focus: give it to the tabs.
            // A cell in edit mode ends its edit on the first try and its view takes the focus back.
            tabViewer.Focus();
            tabViewer.Focus();
            if (view == null)
            {
                tabViewer.TabPages.Clear();
            }
            else
            {
                int i = 0;
                // Advance only when nothing was removed, because RemoveAt shifts the later pages
                // down into slot i. Every page tagged with this view is removed, not just the
                // first one.
                while (i < tabViewer.TabPages.Count)
                {
                    if ((IViewer)tabViewer.TabPages[i].Tag == view)
                    {
                        tabViewer.TabPages.RemoveAt(i);
                    }
                    else
                        i++;
                }
            }

            // With no pages left, the panel is taken out so the background shows again, and the
            // viewer menu and toolbar go with it.
            if (tabViewer.TabPages.Count == 0)
            {
                MainPanel.Controls.Remove(tabPanel);
                mCurrentView = null;
                UpdateViewerMenu(null, null);
            }
        }

        public void SetView(IViewer view)
        {
            // A null view selects the first tab when there is one.
            if (view == null)
            {
                if (tabViewer.TabPages.Count > 0)
                    tabViewer.SelectedIndex = 0;
            }
            else
            {
                for (int i = 0; i < tabViewer.TabPages.Count; i++)
                {
                    // Matching is by reference, since == on an interface type compares references.
                    if ((IViewer)tabViewer.TabPages[i].Tag == view)
                    {
                        tabViewer.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        private void tabViewer_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabViewer.SelectedTab != null)
            {
                IViewer view = (IViewer)tabViewer.SelectedTab.Tag;
                mCurrentView = view;
                UpdateViewerMenu(mCurrentView.GetViewerMenu(), mCurrentView.GetViewerToolBar());
                // The print items depend on the current view's SupportPrint.
                SetFileGUI();
                return;
            }
            else
            {
                mCurrentView = null;
                UpdateViewerMenu(null, null);
            }
        }

        #endregion

        public void DocumentNotify(DocumentNotifyConditions cond)
        {
            switch (cond)
            {
                // A newly opened document is attached to a connected device and its menu is
                // installed. Changed only refreshes the title below.
                case DocumentNotifyConditions.Opened:
                    if (mDevice != null)
                        mDevice.DocumentAttach(mDocument);
                    UpdateDocumentMenu(mDocument.GetDocumentMenu(), mDocument.GetDocumentToolBar());
                    break;

                case DocumentNotifyConditions.Changed:
                    break;

                case DocumentNotifyConditions.Closed:
                default:
                    UpdateDocumentMenu(null, null);
                    break;
            }
            UpdateTitle();
        }

        #region File operations

        // Open file

        private void Open_File_SNR(string filename)
        {

            if (PromptSave() == false)
                return;

            // Keep getting new file names until success or Cancel
            string tmpFile;

            // An empty name asks the user for a file. The MRU list, drag-drop and the command line
            // pass a path.
            if (filename == "")
            {
                tmpFile = GetLoadFileName();
                if (tmpFile == "")
                    return;
            }
            else
                tmpFile = filename;

            try
            {
                IDocument doc = null;

                // Types are tried in mDocTypes order, and the first that both accepts and opens
                // the file wins. A type that accepts the file but fails to open it falls through
                // to the next. An exception from any of them ends the search.
                foreach (Type t in mDocTypes)
                {
                    doc = (IDocument)Activator.CreateInstance(t);

                    if (doc.CanOpenFile(tmpFile) == true)
                    {
                        if (doc.OpenFile(tmpFile) == true)
                        {
                            // The current document is closed only after the new one has opened, so
                            // a failed open leaves it in place.
                            CloseDocument();
                            mDocument = doc;
                            mDocument.DocumentHost = this;
                            SetFileGUI();
                            UpdateMRUList(mDocument.DocumentFileName);
                            return; // Succeeded
                        }
                    }
                }

            }
            catch (Exception e)
            {
                MessagePopup.Show(
                    null,
                    string.Format("Could not open file {0}: {1}", tmpFile, e.Message)
                );
                return; // Failed
            }

            // Reached only when no known type opened the file.
            MessagePopup.Show(this, "Could not open file: Unsupported file type");
            
        }

        /// <summary>
        /// Always returns true. With no document it only refreshes the menus and title.
        /// </summary>
        private bool CloseDocument()
        {
            if (mDocument != null)
            {
                mDocument.Close();
                mDocument = null;
            }
            SetFileGUI();
            UpdateTitle();
            return true;
        }

        private bool PromptSave()
        {
            if (mDocument != null)
            {
                if (mDocument.DocumentChanged == true)
                {
                    switch (MessagePopup.Show(
                        this,
                        "Would you like to save changes?",
                        "Save Changes",
                        MessageBoxButtons.YesNoCancel
                    ))
                    {
                        case DialogResult.Yes:
                            // A failed or cancelled save counts as Cancel, so the caller stops.
                            if (SaveSNR() == false)
                                return false;
                            break;

                        case DialogResult.No:
                            break;

                        case DialogResult.Cancel:
                            return false;
                    }
                }
            }
            return true;
        }

        #endregion

        private void UpdateDeviceMenu(List<ToolStripItem> men, List<ToolStripItem> btn)
        {
            int idx;

            // Update device menu

            if (men != null)
            {
                // Old items come out before the new list is recorded. A non-null empty list clears
                // the group without adding one, the same as null.
                if (mDeviceMenu != null)
                {
                    RemoveDeviceMenuItems(mDeviceMenu);
                    mDeviceMenu = null;
                }

                if (men.Count > 0)
                {
                    mDeviceMenu = men;
                    idx = tsMen_Device.DropDownItems.IndexOf(tsMen_Device_Disconnect) + 1;
                    // The separator is stored in the tracked list so that RemoveDeviceMenuItems
                    // takes it out along with the device items. The group starts right after
                    // Disconnect.
                    mDeviceMenu.Insert(0, tsSep_Device_1);
                    AddDeviceMenuItems(idx, mDeviceMenu);
                }
            }
            else
            {
                if (mDeviceMenu != null)
                {
                    RemoveDeviceMenuItems(mDeviceMenu);
                    mDeviceMenu = null;
                }
            }

            // Update device toolbar

            if (btn != null)
            {
                if (mDeviceToolBar != null)
                {
                    RemoveToolStripButtons(mDeviceToolBar);
                    mDeviceToolBar = null;
                }

                if (btn.Count > 0)
                {
                    mDeviceToolBar = btn;
                    idx = ts_ToolStrip.Items.IndexOf(tsBtn_Disconnect) + 1;

                    // A list handed back again already starts with the separator, so it is not
                    // inserted twice.
                    if (mDeviceToolBar[0] != tsSep_Device)
                        mDeviceToolBar.Insert(0, tsSep_Device);
                    AddToolStripButtons(idx, mDeviceToolBar);
                }
            }
            else
            {
                if (mDeviceToolBar != null)
                {
                    RemoveToolStripButtons(mDeviceToolBar);
                    mDeviceToolBar = null;
                }
            }
        }

        private void RemoveDeviceMenuItems(List<ToolStripItem> men)
        {
            foreach (ToolStripItem item in men)
            {
                tsMen_Device.DropDownItems.Remove(item);
            }
        }

        private void AddDeviceMenuItems(int idx, List<ToolStripItem> men)
        {
            foreach (ToolStripItem item in men)
            {
                tsMen_Device.DropDownItems.Insert(idx++, item);
            }
        }

        private void UpdateDocumentMenu(ToolStripItem men, List<ToolStripItem> btn)
        {
            int idx;

            // Update document menu

            if (men != null)
            {
                if (mDocumentMenu != null)
                {
                    ts_MenuStrip.Items.Remove(mDocumentMenu);
                    mDocumentMenu = null;
                }
                mDocumentMenu = men;
                // Index 2 puts the document menu straight after File and Device and ahead of any
                // viewer menu, which shifts one place right.
                ts_MenuStrip.Items.Insert(2, mDocumentMenu);
            }
            else
            {
                if (mDocumentMenu != null)
                {
                    ts_MenuStrip.Items.Remove(mDocumentMenu);
                    mDocumentMenu = null;
                }
            }

            // Update document toolbar

            if (btn != null)
            {
                if (mDocumentToolBar != null)
                {
                    RemoveToolStripButtons(mDocumentToolBar);
                    mDocumentToolBar = null;
                }

                if (btn.Count > 0)
                {
                    mDocumentToolBar = btn;
                    // Document buttons go after the device group. With Disconnect at index 1 and a
                    // device group of three items, they start at index 5.
                    idx = ts_ToolStrip.Items.IndexOf(tsBtn_Disconnect) + 1;
                    if (mDeviceToolBar != null)
                        idx += mDeviceToolBar.Count;

                    if (mDocumentToolBar[0] != tsSep_Document)
                        mDocumentToolBar.Insert(0, tsSep_Document);
                    AddToolStripButtons(idx, mDocumentToolBar);
                }
            }
            else
            {
                if (mDocumentToolBar != null)
                {
                    RemoveToolStripButtons(mDocumentToolBar);
                    mDocumentToolBar = null;
                }
            }
        }

        private void UpdateViewerMenu(ToolStripItem men, List<ToolStripItem> btn)
        {
            int idx;

            // Update viewer menu

            if (men != null)
            {
                if (mViewerMenu != null)
                {
                    ts_MenuStrip.Items.Remove(mViewerMenu);
                    mViewerMenu = null;
                }
                mViewerMenu = men;
                // Menu bar order is File, Device, document menu, viewer menu, Help. The viewer
                // menu sits at index 2, or at 3 when a document menu is present.
                idx = 2;
                if (mDocumentMenu != null)
                    idx++;
                ts_MenuStrip.Items.Insert(idx, mViewerMenu);
            }
            else
            {
                if (mViewerMenu != null)
                {
                    ts_MenuStrip.Items.Remove(mViewerMenu);
                    mViewerMenu = null;
                }
            }

            // Update viewer toolbar

            if (btn != null)
            {
                if (mViewerToolBar != null)
                {
                    RemoveToolStripButtons(mViewerToolBar);
                    mViewerToolBar = null;
                }

                if (btn.Count > 0)
                {
                    mViewerToolBar = btn;
                    // Toolbar order is Connect, Disconnect, device items, document items, then
                    // viewer items, each group led by its separator. Example: Disconnect at index
                    // 1, three device items and four document items put the viewer group at 2 + 3
                    // + 4 = 9.
                    idx = ts_ToolStrip.Items.IndexOf(tsBtn_Disconnect) + 1;
                    if (mDeviceToolBar != null)
                        idx += mDeviceToolBar.Count;
                    if (mDocumentToolBar != null)
                        idx += mDocumentToolBar.Count;

                    if (mViewerToolBar[0] != tsSep_View)
                        mViewerToolBar.Insert(0, tsSep_View);
                    AddToolStripButtons(idx, mViewerToolBar);
                }
            }
            else
            {
                if (mViewerToolBar != null)
                {
                    RemoveToolStripButtons(mViewerToolBar);
                    mViewerToolBar = null;
                }
            }
        }

        private void RemoveToolStripButtons(List<ToolStripItem> btn)
        {
            foreach (ToolStripItem item in btn)
            {
                ts_ToolStrip.Items.Remove(item);
            }
        }

        private void AddToolStripButtons(int idx, List<ToolStripItem> btn)
        {
            foreach (ToolStripItem item in btn)
            {
                ts_ToolStrip.Items.Insert(idx++, item);
            }
        }

        private void UpdateDeviceGUI()
        {           

            if (mDevice == null)
            {
                tsBtn_Connect.Enabled = true;
                tsBtn_Disconnect.Enabled = false;

                tsMen_Device_Connect.Enabled = true;
                tsMen_Device_Disconnect.Enabled = false;
            }
            else
            {
                tsBtn_Connect.Enabled = false;
                tsBtn_Disconnect.Enabled = true;

                tsMen_Device_Connect.Enabled = false;
                tsMen_Device_Disconnect.Enabled = true;
            }
        }

        private void UpdateMRUList(string newfile)
        {
            // Stop if the file is already in the list
            foreach (string f in mru)
            {
                if (newfile == f)
                    return;
            }
            // Limit the now unique results to 10
            mru.Insert(0, newfile);
            // Only one entry is added per call, so dropping the last one keeps at most 10.
            if (mru.Count > 10)
                mru.RemoveAt(mru.Count - 1);
            // Save this in the user config file
            StringCollection strings = new StringCollection();

            foreach (string f in mru)
            {
                strings.Add(f);
            }

            Valdevia.Properties.Settings.Default.MRU = strings;
            Valdevia.Properties.Settings.Default.Save();

            UpdateMRUMenu();
        }

        private void UpdateMRUMenu()
        {
            System.Windows.Forms.ToolStripMenuItem mru_item;
            int mru_cnt = 0;

            if (mru.Count > 0)
            {
                tsMen_File_MRU.Visible = true;
                // The menu is rebuilt from scratch so items are not duplicated. Item names run
                // mru0, mru1, and so on.
                tsMen_File_MRU.DropDownItems.Clear();
                foreach (string f in mru)
                {
                    mru_item = new System.Windows.Forms.ToolStripMenuItem();
                    mru_item.Name = string.Format("mru{0}", mru_cnt++);
                    mru_item.Size = new System.Drawing.Size(152, 22);
                    mru_item.Text = f;
                    mru_item.Click += new System.EventHandler(this.tsMen_File_MRU_Item_Click);
                    tsMen_File_MRU.DropDownItems.Add(mru_item);
                }
            }
            else
            {
                tsMen_File_MRU.Visible = false;
                tsMen_File_MRU.DropDownItems.Clear();
            }
        }

        private void tsMen_File_MRU_Item_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem mnu = (ToolStripMenuItem)sender;
            // The item text is the full path the item was built from.
            Open_File_SNR(mnu.Text);
        }

        private void SaveFormState()
        {
            // Location and size are saved only in the normal state, so a maximized or minimized
            // window keeps its restored bounds.
            if (this.WindowState == FormWindowState.Normal)
            {
                Valdevia.Properties.Settings.Default.MainWindowLocation = this.Location;
                Valdevia.Properties.Settings.Default.MainWindowSize = this.Size;
            }
            Valdevia.Properties.Settings.Default.MainWindowState = this.WindowState;
            Valdevia.Properties.Settings.Default.MainWindowSaved = true;

            Valdevia.Properties.Settings.Default.Save();
        }

        private void LoadFormState()
        {
            if (Valdevia.Properties.Settings.Default.MainWindowSaved)
            {
                Point winloc = Valdevia.Properties.Settings.Default.MainWindowLocation;
                Size winsize = Valdevia.Properties.Settings.Default.MainWindowSize;
                Rectangle monrect = Screen.GetBounds(this);

                this.WindowState = Valdevia.Properties.Settings.Default.MainWindowState;

                // Size is clamped to the screen first, then raised to at least 800 x 600, then the
                // position is pulled back so the window fits. Example: on a 1920 x 1080 screen, a
                // saved 2000 x 700 window at (300, 400) becomes 1920 x 700 at (0, 380).
                if (winsize.Width > monrect.Width)
                    winsize.Width = monrect.Width;
                if (winsize.Height > monrect.Height)
                    winsize.Height = monrect.Height;
                if (winsize.Width < 800)
                    winsize.Width = 800;
                if (winsize.Height < 600)
                    winsize.Height = 600;

                if (winloc.X + winsize.Width > monrect.Width)
                    winloc.X = monrect.Width - winsize.Width;
                if (winloc.Y + winsize.Height > monrect.Height)
                    winloc.Y = monrect.Height - winsize.Height;
                // These checks run last, so on a screen smaller than 800 x 600 the top-left corner
                // stays on screen.
                if (winloc.X < 0)
                    winloc.X = 0;
                if (winloc.Y < 0)
                    winloc.Y = 0;

                // Without a manual start position the form ignores the restored location.
                this.StartPosition = FormStartPosition.Manual;
                this.Location = winloc;
                this.Size = winsize;
            }
        }

        private void frmWare_Load(object sender, EventArgs e)
        {
            SetFileGUI();
            UpdateMRUMenu();
            UpdateDeviceGUI();
            UpdateTitle();
            UpdateStatusBar("");

            // args[0] is the program path, so a second entry is a file to open. Opening waits for
            // the first timer tick, after the form has finished loading.
            if (args.Length > 1)
            {
                tmrLoad.Enabled = true;
            }
        }

        private void tmrLoad_Tick(object sender, EventArgs e)
        {
            // Stop the timer before opening. The open can show modal dialogs, and the file must be
            // opened only once.
            tmrLoad.Enabled = false;
            Open_File_SNR(this.args[1]);
        }

        private void ts_Disconnect_Click(object sender, EventArgs e)
        {
            DeviceDisconnect();
        }

        private void ts_Connect_Click(object sender, EventArgs e)
        {
            DeviceConnectDialog();
        }

        private void DeviceConnectDialog()
        {
            Connect dlg = new Connect();
            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                GPx dev = new GPx();
                dev.ActualDevice = dlg.ConnectedDevice;
                DeviceConnect(dev);
            }
        }

        private void SetFileGUI()
        {
            if (mDocument == null)
            {
                tsMen_File_Save.Enabled = false;
                tsMen_File_SaveAs.Enabled = false;
                tsMen_File_Close.Enabled = false;
                tsMen_File_Export.Enabled = false;
                tsMen_File_PrintSummary.Enabled = false;
                tsMen_File_PrintPreviewSummary.Enabled = false;
            }
            else
            {
                tsMen_File_Save.Enabled = true;
                tsMen_File_SaveAs.Enabled = true;
                tsMen_File_Close.Enabled = true;
                // Export is enabled only when the document supports it.
                if (mDocument.SupportExport)
                    tsMen_File_Export.Enabled = true;

                if (mCurrentView != null)
                {
                    tsMen_File_PrintSummary.Enabled = mCurrentView.SupportPrint;
                    tsMen_File_PrintPreviewSummary.Enabled = mCurrentView.SupportPrint;
                }
            }

        }

        private void UpdateTitle()
        {
            String newTitle = "Valdevia";

            if (mDocument != null)
            {
                // A document without a file name shows as Untitled, and " *" marks unsaved
                // changes.
                if (mDocument.DocumentFileName != "")
                {
                    newTitle = newTitle + " - " + Path.GetFileName(mDocument.DocumentFileName);                    
                }
                else
                {
                    newTitle += " - Untitled";
                }
                if (mDocument.DocumentChanged == true)
                {
                    newTitle += " *";
                }
            }
            this.Text = newTitle;
        }

        private void tsMen_File_Close_Click(object sender, EventArgs e)
        {
            if (PromptSave() == false)
                return;
            CloseDocument();
        }

        private void tsMen_File_Open_Click(object sender, EventArgs e)
        {
            Open_File_SNR("");

        }

        private void tsMen_File_Save_Click(object sender, EventArgs e)
        {
            SaveSNR();
        }

        private void tsMen_File_SaveAs_Click(object sender, EventArgs e)
        {
            if (mDocument == null)
                return;

            string file = mDocument.DocumentFileName;
            if (file == "")
                file = mDocument.SuggestFileName;

            // Keep getting new file names until success or Cancel
            string tmpFile = GetSaveFileName(file);
            if (tmpFile == "")
                return;
            // Set the new name before SaveSNR so it skips its own dialog. Cancelling above leaves
            // the old name.
            mDocument.DocumentFileName = tmpFile;
            SaveSNR();
        }

        private bool SaveSNR()
        {
            if (mDocument == null)
                return false;

            // A document with no file name asks for one, and cancelling returns false.
            if (mDocument.DocumentFileName == "")
            {
                string tmpFile = GetSaveFileName(mDocument.SuggestFileName);
                if (tmpFile == "")
                    return false;
                mDocument.DocumentFileName = tmpFile;
            }

            mDocument.SaveFile();
            UpdateMRUList(mDocument.DocumentFileName);
            return true;
        }

        private string GetSaveFileName(string FileName)
        {
            SaveFileDialog sfd = new SaveFileDialog();

            sfd.Title = "Save Data";
            sfd.Filter = "Dormelia files (*.snr)|*.snr|All files (*.*)|*.*";
            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;
            sfd.FileName = FileName;

            // An empty string means cancelled, which is what callers check for.
            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return "";
            }

            return sfd.FileName;
        }

        private string GetLoadFileName()
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.Title = "Open Data";
            ofd.Filter = "Dormelia files (*.snr)|*.snr|All files (*.*)|*.*";
            ofd.FilterIndex = 1;
            ofd.RestoreDirectory = true;
            ofd.CheckFileExists = true;

            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return "";
            }
            return ofd.FileName;
        }

        private void tsMen_File_Exit_Click(object sender, EventArgs e)
        {
            if (PromptSave() == false)
                return;
            CloseDocument();
            Application.Exit();
        }

        private void frmWare_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The close is cancelled when the user cancels the prompt or the save fails. The
            // window state is saved either way.
            e.Cancel = !PromptSave();
            SaveFormState();
        }

        private void tsMen_Help_About_Click(object sender, EventArgs e)
        {
            AboutBox1 ab = new AboutBox1();
            ab.ShowDialog(this);
        }

        private void tsMen_Help_Manual_Click(object sender, EventArgs e)
        {
            try
            {
                // A failure to start the browser is ignored.
                System.Diagnostics.Process.Start("http://www.dormelia.example/support");
            }
            catch { }
        }

        private void tsMen_File_PrintSummary_Click(object sender, EventArgs e)
        {
            if (mCurrentView == null)
                return;
            if (mCurrentView.SupportPrint)
                mCurrentView.PrintView(false);
        }

        private void tsMen_File_PrintPreviewSummary_Click(object sender, EventArgs e)
        {
            if (mCurrentView == null)
                return;
            if (mCurrentView.SupportPrint)
                mCurrentView.PrintView(true);
        }

        private void UpdateStatusBar(string Status)
        {
            // The label has a fixed width and springs, so the tooltip shows the full text when it
            // is cut off.
            tsStat_Lab.Text = Status;
            tsStat_Lab.ToolTipText = Status;
        }

        private void tsMen_File_Export_Click(object sender, EventArgs e)
        {

            if (mDocument == null)
                return;

            SaveFileDialog sfd = new SaveFileDialog();

            string tmpFile = "";

            if (this.mDocument.DocumentFileName == "")
            {
                tmpFile = mDocument.SuggestFileName;
            }
            else
            {
                // The data file's extension is dropped from the suggested export name.
                tmpFile = System.IO.Path.GetFileNameWithoutExtension(mDocument.DocumentFileName);
            }

            sfd.Title = "Export Data";
            sfd.Filter = "Comma separated values (*.csv)|*.csv|All files (*.*)|*.*";
            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;
            sfd.FileName = tmpFile;

            if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            this.mDocument.ExportFile(sfd.FileName);

        }

        private void frmWare_DragEnter(object sender, DragEventArgs e)
        {
  
            // Only file drops get an effect. Other data leaves it at None, so the drop is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
            {
                e.Effect = DragDropEffects.All;                
            }            
        }

        private void frmWare_DragDrop(object sender, DragEventArgs e)
        {
            String[] FilesName = (String[])e.Data.GetData(DataFormats.FileDrop);
            // Only the first of several dropped files is opened.
            this.Open_File_SNR(FilesName[0]);
        }

        #region GUI construction
        /// <summary>
        /// Background panel that paints the brand text when no viewer tabs cover it.
        /// </summary>
        class ScrollPannel : UserControl
        {
            public ScrollPannel()
            {
                this.SetStyle(ControlStyles.Selectable, true);
                // Handle paint in WM_PAINT
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                // Double buffer (note only works if UserPaint is true)
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                // The layout scales with the client size, so every resize repaints it.
                this.SetStyle(ControlStyles.ResizeRedraw, true);
            }

            /// <summary>
            /// OnPaint clears the whole area with g.Clear, so nothing is left unpainted.
            /// </summary>
            protected override void OnPaintBackground(PaintEventArgs e)
            {
                // Ignore so we don't get flicker
            }

            protected override void OnPaint(PaintEventArgs e)
            {

                Graphics g = e.Graphics;

                String brandName = "DORMELIA";
                String brandTag = "Instruments that make sense";

                Rectangle clientArea = ClientRectangle;

                // Used only for the first measurement.
                float fontSize = 100; // rough estimate; but will be adjusted below
                double colorScale = 0.9;

                // Construct a font collection
                PrivateFontCollection pfc = new PrivateFontCollection();
                // Add the font
                pfc.AddFontFile(Application.StartupPath + "/7days.ttf");
                FontFamily fontFam = new FontFamily("7 days", pfc);

                Color brandC0 = Color.FromArgb(255, 113, 111, 100);
                Color brandC1 = brandC0;
                // The text colour is the background scaled by 0.9: (113, 111, 100) gives (102,
                // 100, 90).
                brandC1 = Color.FromArgb((int)Math.Round((brandC1.R * colorScale)),
                    (int)Math.Round(brandC1.G * colorScale),
                    (int)Math.Round(brandC1.B * colorScale)
                );
                Brush brandBrush = new SolidBrush(brandC1);
                Font brandFont = new Font(fontFam, fontSize, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel);
                SizeF brandNameSize = g.MeasureString(brandName, brandFont, clientArea.Width, new StringFormat());

                // Scale the trial size so the name spans 80% of the client width. Example: at 100
                // px the name measures 500 px in a 1000 px area; 500 / 800 = 0.625, so the size
                // becomes 100 / 0.625 = 160 px.
                fontSize /= (brandNameSize.Width) / (clientArea.Width * 0.8f);
                brandFont.Dispose();
                brandFont = new Font(fontFam, fontSize, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel);
                brandNameSize = g.MeasureString(brandName, brandFont, clientArea.Width, new StringFormat());
                Font taglineFont = new Font("Palatino Linotype", fontSize * 0.35f, FontStyle.Regular, GraphicsUnit.Pixel);
                SizeF taglineSize = g.MeasureString(brandTag, taglineFont, clientArea.Width, new StringFormat());

                RectangleF titlePos = new RectangleF(clientArea.Location, brandNameSize);
                // Centred only when it fits; otherwise it stays at the top-left edge.
                if (brandNameSize.Width < clientArea.Width)
                    titlePos.X = (clientArea.Width - brandNameSize.Width) / 2;
                if (brandNameSize.Height < clientArea.Height)
                    titlePos.Y = (clientArea.Height - brandNameSize.Height) / 2;

                RectangleF tagPos = new RectangleF(clientArea.Location, taglineSize);
                if (taglineSize.Width < clientArea.Width)
                    tagPos.X = (clientArea.Width - taglineSize.Width) / 2;
                // The tagline sits directly below the name, at 35% of its font size.
                tagPos.Y = titlePos.Bottom;

                g.Clear(brandC0);
                g.DrawString(brandName, brandFont, brandBrush, titlePos, new StringFormat());
                g.DrawString(brandTag, taglineFont, brandBrush, tagPos, new StringFormat());
                brandFont.Dispose();
                taglineFont.Dispose();
                brandBrush.Dispose();
                fontFam.Dispose();
                pfc.Dispose();
            }
        }


        private void AddTestButton(int Number, ToolStrip ts, EventHandler evt)
        {
            // The number becomes the button's name, text, tooltip and image.
            AddTestButton(string.Format("{0}", Number), ts, evt);
        }

        private void AddTestButton(string Name, ToolStrip ts, EventHandler evt)
        {
            ToolStripButton tsb = new ToolStripButton();

            ts.Items.Add(tsb);
            tsb.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tsb.ImageTransparentColor = System.Drawing.Color.Transparent;
            tsb.Name = Name;
            tsb.Text = Name;
            tsb.ToolTipText = Name;
            // 32 x 32 matches the toolbar's ImageScalingSize.
            tsb.Image = Utilities.MakeNumberBitmap(Brushes.Black, Name, 32, 32);
            tsb.Click += new System.EventHandler(evt);
        
        }

        /// <summary>
        /// Builds the main window in code after InitializeComponent. MainPanel is added before
        /// ts_Panel and the status strip so its Fill docking takes only the space they leave.
        /// tabViewer and tabPanel are created here but are attached by AddView.
        /// </summary>
        private void MyInitializeComponent()
        {
            // components
            // 
            this.components = new System.ComponentModel.Container();
            this.ts_Panel = new System.Windows.Forms.ToolStripPanel();
            this.ts_MenuStrip = new System.Windows.Forms.MenuStrip();
            this.tsMen_File = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_File_Open = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_File_MRU = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSep_File_1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsMen_File_Close = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSep_File_2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsMen_File_Save = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_File_SaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSep_File_3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsMen_File_Export = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSep_File_4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsMen_File_PrintSummary = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_File_PrintPreviewSummary = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSep_File_5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsMen_File_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device_Connect = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Device_Disconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSep_Device_1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsMen_Help = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Help_Manual = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Help_Manual_GP1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMen_Help_Manual_GP2 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSep_Help_1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsMen_Help_About = new System.Windows.Forms.ToolStripMenuItem();
            this.ts_ToolStrip = new System.Windows.Forms.ToolStrip();
            this.tsBtn_Connect = new System.Windows.Forms.ToolStripButton();
            this.tsBtn_Disconnect = new System.Windows.Forms.ToolStripButton();
            this.tsSep_Device = new System.Windows.Forms.ToolStripSeparator();
            this.tsSep_Test = new System.Windows.Forms.ToolStripSeparator();
            this.tsSep_Document = new System.Windows.Forms.ToolStripSeparator();
            this.tsSep_View = new System.Windows.Forms.ToolStripSeparator();
            this.ts_StatusStrip = new System.Windows.Forms.StatusStrip();
            this.tsStat_Lab = new System.Windows.Forms.ToolStripStatusLabel();
            this.MainPanel = new frmWare.ScrollPannel();
            this.tmrLoad = new System.Windows.Forms.Timer(this.components);
            this.ts_Panel.SuspendLayout();
            this.ts_MenuStrip.SuspendLayout();
            this.ts_ToolStrip.SuspendLayout();
            this.ts_StatusStrip.SuspendLayout();
            this.MainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // ts_Panel
            // 
            ToolStripManager.RenderMode = ToolStripManagerRenderMode.Professional;
            this.ts_Panel.Controls.Add(this.ts_MenuStrip);
            this.ts_Panel.Controls.Add(this.ts_ToolStrip);
            this.ts_Panel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ts_Panel.Location = new System.Drawing.Point(0, 0);
            this.ts_Panel.Name = "ts_Panel";
            this.ts_Panel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.ts_Panel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ts_Panel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // Mono's auto-sized panel measures its two rows as one and hides the toolbar.
            this.ts_Panel.MinimumSize = new System.Drawing.Size(0, this.ts_MenuStrip.Height + this.ts_ToolStrip.Height);
            // 
            // ts_MenuStrip
            // 
            this.ts_MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMen_File,
            this.tsMen_Device,
            this.tsMen_Help});
            this.ts_MenuStrip.Name = "ts_MenuStrip";
            this.ts_MenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ts_MenuStrip.TabIndex = 1;
            this.ts_MenuStrip.Text = "ts_MenuStrip";
            this.ts_MenuStrip.BackColor = System.Drawing.SystemColors.Control;
            // 
            // tsMen_File
            // 
            this.tsMen_File.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMen_File_Open,
            this.tsMen_File_MRU,
            this.tsSep_File_1,
            this.tsMen_File_Close,
            this.tsSep_File_2,
            this.tsMen_File_Save,
            this.tsMen_File_SaveAs,
            this.tsSep_File_3,
            this.tsMen_File_Export,
            this.tsSep_File_4,
            this.tsMen_File_PrintSummary,
            this.tsMen_File_PrintPreviewSummary,
            this.tsSep_File_5,
            this.tsMen_File_Exit});
            this.tsMen_File.Name = "tsMen_File";
            this.tsMen_File.Text = "File";
            // 
            // tsMen_File_Open
            // 
            this.tsMen_File_Open.Name = "tsMen_File_Open";
            this.tsMen_File_Open.Text = "Open";
            this.tsMen_File_Open.Click += new System.EventHandler(this.tsMen_File_Open_Click);
            // 
            // tsMen_File_MRU
            // 
            this.tsMen_File_MRU.Name = "tsMen_File_MRU";
            this.tsMen_File_MRU.Text = "Recent Files";
            // 
            // tsSep_File_1
            // 
            this.tsSep_File_1.Name = "tsSep_File_1";
            // 
            // tsMen_File_Close
            // 
            this.tsMen_File_Close.Name = "tsMen_File_Close";
            this.tsMen_File_Close.Text = "Close";
            this.tsMen_File_Close.Click += new System.EventHandler(this.tsMen_File_Close_Click);
            // 
            // tsSep_File_2
            // 
            this.tsSep_File_2.Name = "tsSep_File_2";
            // 
            // tsMen_File_Save
            // 
            this.tsMen_File_Save.Name = "tsMen_File_Save";
            this.tsMen_File_Save.Text = "Save";
            this.tsMen_File_Save.Click += new System.EventHandler(this.tsMen_File_Save_Click);
            // 
            // tsMen_File_SaveAs
            // 
            this.tsMen_File_SaveAs.Name = "tsMen_File_SaveAs";
            this.tsMen_File_SaveAs.Text = "Save As";
            this.tsMen_File_SaveAs.Click += new System.EventHandler(this.tsMen_File_SaveAs_Click);
            // 
            // tsSep_File_3
            // 
            this.tsSep_File_3.Name = "tsSep_File_3";
            // 
            // tsMen_File_Export
            // 
            this.tsMen_File_Export.Name = "tsMen_File_Export";
            this.tsMen_File_Export.Text = "Export Data";
            this.tsMen_File_Export.Click += new System.EventHandler(this.tsMen_File_Export_Click);
            // 
            // tsSep_File_4
            // 
            this.tsSep_File_4.Name = "tsSep_File_4";
            // 
            // tsMen_File_PrintSummary
            // 
            this.tsMen_File_PrintSummary.Enabled = false;
            this.tsMen_File_PrintSummary.Name = "tsMen_File_PrintSummary";
            this.tsMen_File_PrintSummary.Text = "Print";
            this.tsMen_File_PrintSummary.Click += new System.EventHandler(this.tsMen_File_PrintSummary_Click);
            // 
            // tsMen_File_PrintPreviewSummary
            // 
            this.tsMen_File_PrintPreviewSummary.Enabled = false;
            this.tsMen_File_PrintPreviewSummary.Name = "tsMen_File_PrintPreviewSummary";
            this.tsMen_File_PrintPreviewSummary.Text = "Print Preview";
            this.tsMen_File_PrintPreviewSummary.Click += new System.EventHandler(this.tsMen_File_PrintPreviewSummary_Click);
            // 
            // tsSep_File_5
            // 
            this.tsSep_File_5.Name = "tsSep_File_5";
            // 
            // tsMen_File_Exit
            // 
            this.tsMen_File_Exit.Name = "tsMen_File_Exit";
            this.tsMen_File_Exit.Text = "Exit";
            this.tsMen_File_Exit.Click += new System.EventHandler(this.tsMen_File_Exit_Click);
            // 
            // tsMen_Device
            // 
            this.tsMen_Device.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMen_Device_Connect,
            this.tsMen_Device_Disconnect});
            this.tsMen_Device.Name = "tsMen_Device";
            this.tsMen_Device.Text = "Device";
            // 
            // tsMen_Device_Connect
            // 
            this.tsMen_Device_Connect.Enabled = false;
            this.tsMen_Device_Connect.Image = global::Valdevia.Properties.Resources.Connect;
            this.tsMen_Device_Connect.Name = "tsMen_Device_Connect";
            this.tsMen_Device_Connect.Text = "Connect";
            this.tsMen_Device_Connect.Click += new System.EventHandler(this.ts_Connect_Click);
            // 
            // tsMen_Device_Disconnect
            // 
            this.tsMen_Device_Disconnect.Enabled = false;
            this.tsMen_Device_Disconnect.Image = global::Valdevia.Properties.Resources.Disconnect;
            this.tsMen_Device_Disconnect.Name = "tsMen_Device_Disconnect";
            this.tsMen_Device_Disconnect.Text = "Disconnect";
            this.tsMen_Device_Disconnect.Click += new System.EventHandler(this.ts_Disconnect_Click);
            // 
            // tsSep_Device_1
            // 
            this.tsSep_Device_1.Name = "tsSep_Device_1";
            // 
            // tsMen_Help
            // 
            this.tsMen_Help.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMen_Help_Manual,
            this.tsSep_Help_1,
            this.tsMen_Help_About});
            this.tsMen_Help.Name = "tsMen_Help";
            this.tsMen_Help.Text = "Help";
            // 
            // tsMen_Help_Manual
            // 
            this.tsMen_Help_Manual.Name = "tsMen_Help_Manual";
            this.tsMen_Help_Manual.Text = "User Manuals && Support Site";
            this.tsMen_Help_Manual.Click += new System.EventHandler(this.tsMen_Help_Manual_Click);
            // 
            // tsSep_Help_1
            // 
            this.tsSep_Help_1.Name = "tsSep_Help_1";
            // 
            // tsMen_Help_About
            // 
            this.tsMen_Help_About.Name = "tsMen_Help_About";
            this.tsMen_Help_About.Text = "About";
            this.tsMen_Help_About.Click += new System.EventHandler(this.tsMen_Help_About_Click);
            // 
            // ts_ToolStrip
            // 
            this.ts_ToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.ts_ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ts_ToolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.ts_ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtn_Connect,
            this.tsBtn_Disconnect});
            this.ts_ToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.ts_ToolStrip.Name = "ts_ToolStrip";
            this.ts_ToolStrip.Padding = new System.Windows.Forms.Padding(10, 0, 1, 0);
            this.ts_ToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ts_ToolStrip.Stretch = true;
            this.ts_ToolStrip.TabIndex = 3;
            this.ts_ToolStrip.Text = "ts_ToolStrip";
            // 
            // tsBtn_Connect
            // 
            this.tsBtn_Connect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtn_Connect.ImageTransparentColor = System.Drawing.Color.White;
            this.tsBtn_Connect.Image = global::Valdevia.Properties.Resources.Connect;
            this.tsBtn_Connect.Name = "tsBtn_Connect";
            this.tsBtn_Connect.Text = "Connect";
            this.tsBtn_Connect.ToolTipText = "Connect to device";
            this.tsBtn_Connect.Click += new System.EventHandler(this.ts_Connect_Click);
            // 
            // tsBtn_Disconnect
            // 
            this.tsBtn_Disconnect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtn_Disconnect.ImageTransparentColor = System.Drawing.Color.White;
            this.tsBtn_Disconnect.Image = global::Valdevia.Properties.Resources.Disconnect;
            this.tsBtn_Disconnect.Name = "tsBtn_Disconnect";
            this.tsBtn_Disconnect.Text = "Disconnect";
            this.tsBtn_Disconnect.ToolTipText = "Disconnect from device";
            this.tsBtn_Disconnect.Click += new System.EventHandler(this.ts_Disconnect_Click);
            // 
            // tsSep_Device
            // 
            this.tsSep_Device.Name = "tsSep_Device";
            // 
            // tsSep_Test
            // 
            this.tsSep_Test.Name = "tsSep_Test";
            // 
            // tsSep_Document
            // 
            this.tsSep_Document.Name = "tsSep_Document";
            // 
            // tsSep_View
            // 
            this.tsSep_View.Name = "tsSep_View";
            // 
            // ts_StatusStrip
            // 
            this.ts_StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsStat_Lab});
            this.ts_StatusStrip.Name = "ts_StatusStrip";
            this.ts_StatusStrip.ShowItemToolTips = true;
            this.ts_StatusStrip.TabIndex = 7;
            this.ts_StatusStrip.Text = "ts_StatusStrip";
            // 
            // tsStat_Lab
            // 
            this.tsStat_Lab.AutoSize = false;
            this.tsStat_Lab.AutoToolTip = true;
            this.tsStat_Lab.Name = "tsStat_Lab";
            this.tsStat_Lab.Size = new System.Drawing.Size(777, 17);
            this.tsStat_Lab.Spring = true;
            this.tsStat_Lab.Text = "tsStat_Lab";
            this.tsStat_Lab.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MainPanel
            // 
            this.MainPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.MainPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPanel.Name = "MainPanel";
            this.MainPanel.TabIndex = 8;
            // 
            // frmWare
            // 
            this.Icon = global::Valdevia.Properties.Resources.GP1_Desktop_Icon;
            this.Controls.Add(this.MainPanel);
            this.Controls.Add(this.ts_Panel);
            this.Controls.Add(this.ts_StatusStrip);
            this.ts_Panel.ResumeLayout(false);
            this.ts_Panel.PerformLayout();
            this.ts_MenuStrip.ResumeLayout(false);
            this.ts_MenuStrip.PerformLayout();
            this.ts_ToolStrip.ResumeLayout(false);
            this.ts_ToolStrip.PerformLayout();
            this.ts_StatusStrip.ResumeLayout(false);
            this.ts_StatusStrip.PerformLayout();
            this.MainPanel.ResumeLayout(false);
            this.MainPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
            // 
            // tmrLoad
            // 
            this.tmrLoad.Tick += new System.EventHandler(this.tmrLoad_Tick);

            this.tabViewer = new System.Windows.Forms.TabControl();
            this.tabPanel = new System.Windows.Forms.Panel();
            
            // 
            // tabPanel
            // 
            this.tabPanel.BackColor = System.Drawing.SystemColors.Control;
            this.tabPanel.Controls.Add(this.tabViewer);
            this.tabPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPanel.Name = "tabPanel";
            // 
            // tabViewer
            // 
            this.tabViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabViewer.HotTrack = true;
            this.tabViewer.Location = new System.Drawing.Point(0, 0);
            this.tabViewer.Name = "tabViewer";
            this.tabViewer.SelectedIndex = 0;
            this.tabViewer.Size = new System.Drawing.Size(951, 650);
            this.tabViewer.TabIndex = 3;
            this.tabViewer.SelectedIndexChanged += new System.EventHandler(this.tabViewer_SelectedIndexChanged);
            

        }
        #endregion
    }
}
