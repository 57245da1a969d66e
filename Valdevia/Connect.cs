/*
 * Runs a modal dialog that lists attached devices, rates the selected device's firmware against
 * the compressed package file shipped beside the program, and then either opens a password-aware
 * connection for the caller or reflashes the device. Loading the form starts a one-shot timer that
 * runs UpdateDeviceList and CreateDeviceList. Changing the selection runs UpdateDeviceInfo, which
 * reads the version, maps it through VerifySupportedVersion and sets the buttons.
 * SupportedVersions is built once in the constructor, with index 0 taken from the package. Each
 * TTRDeviceItem carries the communication flag, identity and cached password between the display,
 * connect and update paths. The Update button backs up with an external downloader when needed,
 * flashes through the bootloader, checks version and CRC, and may then erase.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

using ObdaLin;
using ICSharpCode.SharpZipLib.GZip;
using Dormelia;
using TTRDevice = Dormelia.ttrbase.TTRDevice;
using TTR_Exception = Dormelia.ttrbase.TTR_Exception;
using VersionInfo = Dormelia.sdcomm.VersionInfo;
using DeviceIdentify = Dormelia.sdcomm.DeviceIdentify;

namespace Valdevia
{
    public partial class Connect : Form
    {
        #region Device List Functions
        /// <summary>
        /// One list entry per device found by ListDevices; the ListBox shows it through ToString,
        /// so changing that format changes what the user sees but not how entries are matched after
        /// a refresh.
        /// </summary>
        private class TTRDeviceItem
        {
            public override string ToString()
            {
                // Produces "name - serial"; UpdateDeviceList matches entries by these same two
                // fields, not by this text.
                return string.Format("{0} - {1}", Device.DeviceName, Device.SerialNumber);
            }

            public TTRDevice Device = null;
            /// <summary>
            /// Left null until UpdateDeviceInfo identifies the device successfully, and reset to
            /// null at the start of each such attempt; BackupAndUpdateDeviceFirmware reads it only
            /// when Comm is true.
            /// </summary>
            public DeviceIdentify ID = null;
            /// <summary>
            /// True only after the firmware version and identity were read in UpdateDeviceInfo;
            /// when false, BackupAndUpdateDeviceFirmware keeps its defaults and takes the
            /// erase-and-confirm path.
            /// </summary>
            public bool Comm = false;
            /// <summary>
            /// Cached password from the prompt in TTRConnect, reused on later connects and passed
            /// to the external downloader; an empty string means none is cached, and a locked error
            /// clears it.
            /// </summary>
            public String Password = "";
        }
        #endregion

        #region Device Update Functions
        /// <summary>
        /// Result of VerifySupportedVersion; it decides both the text and buttons in
        /// UpdateDeviceInfo and the backup, erase and confirm flags in
        /// BackupAndUpdateDeviceFirmware.
        /// </summary>
        private enum SupportLevel
        {
            NoneTooOld,     // FIRMWARE VERSION IS TOO OLD, NO SUPPORT WITH TOOLS
            DownloadOnly,   // FIRMWARE VERSION IS OLD, NEEDS UPDATE DOWNLOAD AND ERASE, NO STREAMING YET
            FullUpdate,     // FIRMWARE VERSION IS CURRENT BUT NEEDS TO BE UPGRADED BEFORE USE WITHVALDEVIA
            Full,           // FIRMWARE IS UP TO DATE AND FULLY SUPPORTED
            NoneTooNew,     // FIRMWARE VERSION IS TOO NEW, USER NEEDS NEW VERSION OF PC SOFTWARE
        }

        /// <summary>
        /// Restricts what BinaryFormatter may build from the package file: every type named in the
        /// stream goes through BindToType before it is created.
        /// </summary>
        private sealed class SNFBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Resolves the name as a fully qualified type; if the type can't be found, element
                // is null and the type is rejected below.
                Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                // For arrays the element type is checked, so a byte array passes because byte is
                // primitive.
                Type element = (type != null && type.IsArray) ? type.GetElementType() : type;
                // Allows only types from VersionInfo's assembly, primitives such as the UInt16
                // CRC, and strings; any other type throws and stops deserialization.
                if (element != null && (element.Assembly == typeof(VersionInfo).Assembly || element.IsPrimitive || element == typeof(string)))
                    return type;
                throw new SerializationException(string.Format("Unexpected type {0} in firmware package.", typeName));
            }
        }

        /// <summary>
        /// Builds the ordered list that VerifySupportedVersion relies on: index 0 is the current
        /// version from the package, and every later entry is an older version that only supports
        /// download.
        /// </summary>
        private List<VersionInfo> MakeSupportedVersionList()
        {
            List<VersionInfo> Versions = new List<VersionInfo>();

            
            // The package must report exactly this version, or the program shows an error and ends
            // the process from inside the constructor.
            VersionInfo BaseVersion = new VersionInfo(0, 5, 3);
            VersionInfo SNFVersion = SNF_Version(GetSNF());
            Versions.Add(SNFVersion);
            if (BaseVersion != SNFVersion)
            {
                MessagePopup.Show(this, "Data files corrupted. Please reinstall Valdevia");
                Environment.Exit(1);
            }


            // Older versions from here on map to DownloadOnly; a version missing from the list
            // maps to NoneTooOld.
            Versions.Add(new VersionInfo(0, 5, 2));
            

            return Versions;
        }
        /// <summary>
        /// With the list [0.5.3, 0.5.2]: 0.5.4 gives NoneTooNew, 0.5.3 gives Full (or FullUpdate
        /// when its build is lower), 0.5.2 gives DownloadOnly and 0.5.1 gives NoneTooOld.
        /// Comparisons use VersionInfo's own operators.
        /// </summary>
        private SupportLevel VerifySupportedVersion(VersionInfo version)
        {
            if (version > SupportedVersions[0])
            {    // INSTALLED VERSION IS TOO NEW
                return SupportLevel.NoneTooNew;
            }
            else if (version == SupportedVersions[0])
            {   // INSTALLED VERSION IS BASE VERSION
                // Reached only when VersionInfo equality says the versions match; the build
                // numbers are then compared on their own to tell whether a newer build is offered.
                if (version.VersionBuild < SupportedVersions[0].VersionBuild)
                {   // INSTALLED VERSION IS LISTED AS APPROPRIATE BASE VERSION, BUT A NEWER VERSION IS AVAILABLE
                    return SupportLevel.FullUpdate;
                }
                return SupportLevel.Full;
            }
            else
            {
                // START AT 1 TO SKIP PASSMARK VERSION
                for (int i = 1; i < SupportedVersions.Count; i++)
                {
                    if (version == SupportedVersions[i])
                    {
                        return SupportLevel.DownloadOnly;
                    }
                }

                return SupportLevel.NoneTooOld;
            }
        }
        /// <summary>
        /// Reads only the first object of the package, the version record; Load_SNF reads the same
        /// stream further to get the CRC and image.
        /// </summary>
        private VersionInfo SNF_Version(string FileName)
        {
            IFormatter formatter;
            Stream stream = null;
            GZipInputStream gZipStream = null;
            VersionInfo Version;

            try
            {
                // An empty path from GetSNF makes this constructor throw, and the exception leaves
                // the method.
                stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                gZipStream = new GZipInputStream(stream);
                formatter = new BinaryFormatter();
                formatter.Binder = new SNFBinder();
                Version = (VersionInfo)formatter.Deserialize(gZipStream);
            }
            finally
            {
                // The gzip stream is closed before the file stream beneath it, and both are closed
                // on success or failure.
                if (gZipStream != null) gZipStream.Close();
                if (stream != null) stream.Close();

            }
            return Version;
        }
        /// <summary>
        /// Returns the full path of the first *.snf in the program's own folder, in the order
        /// GetFiles returns them; subfolders are not searched; an empty string means no package was
        /// found.
        /// </summary>
        string GetSNF()
        {
            DirectoryInfo di = new DirectoryInfo(Application.StartupPath);
            FileInfo[] SNFFiles = di.GetFiles("*.snf", SearchOption.TopDirectoryOnly);

            if (SNFFiles.Length > 0) return SNFFiles[0].FullName;

            return "";
        }
        #endregion

        #region Device Update Functions
        /// <summary>
        /// Chooses a plan from the support level, then runs backup, confirmation, flashing and
        /// erase in that order. Example: a device whose version could not be read (Comm false)
        /// keeps the defaults: no backup, confirm erase, flash, then erase data.
        /// </summary>
        void BackupAndUpdateDeviceFirmware(TTRDeviceItem device)
        {
            ttr ttb = new ttr();
            bool BackupFirst = false;
            bool DeviceErase = true;
            bool RedownloadData = true;

            // When Comm is false, device.ID may be null, so the type and version checks are
            // skipped and the defaults apply.
            if (device.Comm == true)
            {
                if (device.ID.DeviceTypeName() == "Dormelia GP1")
                {
                    // this will normally cause problems that's why it's ignored
                    device.ID.FirmwareVersion.IgnoreBuild = true;

                    // NoneTooNew falls to the default case and returns without changing anything.
                    switch(VerifySupportedVersion(device.ID.FirmwareVersion))
                    {
                        case SupportLevel.NoneTooOld:
                            BackupFirst = false;
                            DeviceErase = true;
                            RedownloadData = true;
                            break;
                        case SupportLevel.DownloadOnly:
                            BackupFirst = true;
                            DeviceErase = true;
                            RedownloadData = false;
                            break;
                        case SupportLevel.FullUpdate:
                        case SupportLevel.Full:
                            BackupFirst = false;
                            DeviceErase = false;
                            RedownloadData = false;
                            break;
                        default:
                            return;
                    }
                }
                else if (device.ID.DeviceTypeName() == "Dormelia GP2")
                {
                    BackupFirst = false;
                    DeviceErase = false;
                    RedownloadData = false;
                }
                else
                {
                    MessagePopup.Show(this, "Unsupported device type, can not update.");
                    return;
                }
            }

            if (BackupFirst)
            {
                // The backup runs before flashing because flashing and the erase that follows for
                // DownloadOnly would lose the recorded data; a failed or missing downloader
                // cancels the whole update.
                if (!BackupOld(device))
                {
                    MessagePopup.Show(this, "Device not updated");
                    return;
                }
            }

            // The confirmation is asked only on the erase path for devices that were not backed up
            // first.
            if (RedownloadData)
            {
                if (MessagePopup.Show(this, "The device will be erased durring the update process, please backup any data before proceeding. Would you like to continue?", "Continue", MessagePopup.TYPE_YES_NO) != DialogResult.Yes)
                {
                    return;
                }
            }

            // The erase runs only after a verified flash; a failed flash has already shown its own
            // message.
            if (UpdateDeviceFirmware(device.Device))
            {
                if (DeviceErase)
                {
                    try
                    {
                        // Connects with the normal protocol, which may ask for the password; if
                        // the user cancels, the device is flashed but not erased.
                        if (!TTRConnect(ref ttb, device, true)) return;
                        ttb.EraseData();
                        ttb.Disconnect();
                    }
                    catch (Exception ex)
                    {
                        MessagePopup.Show(this, string.Format("Device Update Failed: {0}", ex.Message));
                        return;
                    }
                    finally
                    {
                        // Disconnect runs again here so the link is closed even when EraseData
                        // throws.
                        ttb.Disconnect();
                    }
                }
            }
        }
        /// <summary>
        /// Runs the downloader built for the device's current firmware and waits for it to finish;
        /// the result is true only when it exits with code 0.
        /// </summary>
        bool BackupOld(TTRDeviceItem device)
        {
            string Downloader = "{0}/Plugins/Downloader/{1}.{2}.{3}.{4}/Downloader.exe"; 
            string Path = string.Format(Downloader, Application.StartupPath, device.ID.FirmwareVersion.VersionMajor, device.ID.FirmwareVersion.VersionMinor, device.ID.FirmwareVersion.VersionRevision, device.ID.FirmwareVersion.VersionBuild);
            if (!File.Exists(Path))
            {
                // INSTALLATIONS THAT WEREN'T UPDATED TO THE LATEST VERSION WITH THE PATCH TOOL WERE INSTALLED INTO THIS FOLDER INSTEAD OF 1.2.0.3
                // WHICH WOULD HAVE BEEN THE CORRECT FOLDER TO INSTALL IN. A CHECK IS BEING ADDED SO UPGRADES OF SENS-1.2 INSTALLATIONS SHOULD WORK CORRECTLY
                string DownloaderNoBuild = "{0}/Plugins/Downloader/{1}.{2}.{3}/Downloader.exe";
                // Falls back to the three-part folder, e.g. "0.5.2"; if neither file exists, the
                // backup counts as failed.
                Path = string.Format(DownloaderNoBuild, Application.StartupPath, device.ID.FirmwareVersion.VersionMajor, device.ID.FirmwareVersion.VersionMinor, device.ID.FirmwareVersion.VersionRevision);
                if (!File.Exists(Path))
                {
                    return false;
                }
            }

            Process App = new Process();
            App.StartInfo.FileName = Path;
            // Passes the device ID in hexadecimal with a 0x prefix, then the serial number and
            // cached password, separated by spaces.
            App.StartInfo.Arguments = string.Format("0x{0:X} {1} {2}", device.Device.DevID, device.Device.SerialNumber, device.Password);
            App.Start();
            // Blocks the UI thread until the downloader exits.
            App.WaitForExit();
            int RetCode = App.ExitCode;
            App.Close();

            if (RetCode != 0) return false;

            return true;
        }

        /// <summary>
        /// Loads the package, flashes it through the bootloader dialog, waits, then reads back the
        /// version and code CRC; true is returned only if both match the package.
        /// </summary>
        bool UpdateDeviceFirmware(TTRDevice device)
        {
            ttrbsl ttb_bsl = new ttrbsl();
            UpdateFirmware updForm = new UpdateFirmware();
            byte[] SNFData;
            VersionInfo NewSNFVersion;
            UInt16 NewSNFCRC;
            ttr ttb = new ttr();

            try
            {
                // A missing package (empty path), an unreadable file or a rejected type all land
                // in this catch.
                SNFData = Load_SNF(GetSNF(), out NewSNFVersion, out NewSNFCRC);
            }
            catch
            {
                MessagePopup.Show(this, "Device Update Failed: Could not read update information.");
                return false;
            }

            // The package must hold the same version that the constructor checked as index 0.
            if ((NewSNFVersion != SupportedVersions[0]))
            {
                MessagePopup.Show(this, "Device Update Failed: Invalid update information.");
                return false;
            }

            //
            // FORCE THE COMM PORT OPEN SO ANY ERRORS ARE CAUGHT
            //
            try
            {
                // Opening the bootloader link here, inside the try, lets port errors show as a
                // failure message.
                ttb_bsl.Connect(device);
                ttb_bsl.BSL_Enable(true);
               
                // The dialog does the write using the open bootloader link, the image and the
                // expected CRC; it reports failure as Abort and holds the exception in except.
                updForm.ttb = ttb_bsl;
                updForm.Text = "Update Device";
                updForm.Data = SNFData;
                updForm.crc = NewSNFCRC;
                DialogResult Result = updForm.ShowDialog();
                if (Result == DialogResult.Abort)
                {
                    MessagePopup.Show(this, string.Format("Device Update Failed: {0}", updForm.except.Message));
                    return false;
                }

                // Turns the bootloader off before disconnecting, so the device can leave
                // bootloader mode.
                ttb_bsl.BSL_Enable(false);
                ttb_bsl.Disconnect();
            }
            catch (Exception ex)
            {
                MessagePopup.Show(this, string.Format("Device Update Failed: {0}", ex.Message));
                return false;
            }
            finally
            {
                ttb_bsl.Disconnect();
                // The dialog is disposed on every path, including the early Abort return.
                updForm.Dispose();
            }

            // Waits three seconds before querying the device again with the normal protocol.
            Thread.Sleep(3000);
      
            // Compares with the package version, so a device still running old code fails here.
            if (ttb.GetFirmwareVersion(device) != NewSNFVersion)
            {
                MessagePopup.Show(this, "Device Update Failed: Device version mismatch.");
                return false;
            }
            
            try
            {
                // The CRC the device reports for its code must equal the CRC stored in the
                // package.
                if (NewSNFCRC != ttb.GetCodeCRC(device))
                {
                    MessagePopup.Show(this, "Device Update Failed: Device CRC failed.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessagePopup.Show(this, string.Format("Device Update Failed: {0}", ex.Message));
                return false;
            }

            return true;
        }
        /// <summary>
        /// The package is a gzip stream of three objects serialized one after another: version,
        /// UInt16 CRC, then the image bytes. They must be read in this same order.
        /// </summary>
        byte[] Load_SNF(string FileName, out VersionInfo Version, out UInt16 CRC)
        {
            IFormatter formatter;
            Stream stream = null;
            GZipInputStream gZipStream = null;
            byte[] data;

            try
            {
                stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                gZipStream = new GZipInputStream(stream);
                formatter = new BinaryFormatter();
                formatter.Binder = new SNFBinder();

                Version = (VersionInfo)formatter.Deserialize(gZipStream);
                // Unboxes to UInt16, so the stored object must be exactly that type or the cast
                // throws.
                CRC = (UInt16)formatter.Deserialize(gZipStream);
                data = (byte[])formatter.Deserialize(gZipStream);
            }
            finally
            {
                if (gZipStream != null) gZipStream.Close();
                if (stream != null) stream.Close();

            }
            return data;
        }
        #endregion

        #region GUI PLUGIN
        /// <summary>
        /// Font for section headers and support titles in the detail list.
        /// </summary>
        Font HeaderFont = new Font("Microsoft Sans Serif", 12, FontStyle.Bold);
        /// <summary>
        /// Font for body rows.
        /// </summary>
        Font BodyFont = new Font("Microsoft Sans Serif", 8);
        /// <summary>
        /// Filled in the constructor before the form can show, and read by VerifySupportedVersion
        /// and UpdateDeviceFirmware; index 0 is the current version.
        /// </summary>
        List<VersionInfo> SupportedVersions;

        /// <summary>
        /// Set only by the Connect button, to a ttr that is still connected; the caller reads it
        /// after an OK result and takes over the connection.
        /// </summary>
        public Dormelia.ttr ConnectedDevice = null;
        public Connect()
        {
            InitializeComponent();
            // May end the process if the package version is wrong.
            SupportedVersions = MakeSupportedVersionList();
        }

        private void Connect_Load(object sender, EventArgs e)
        {
            // The buttons stay off until a device has been checked.
            SetButtons(false, false);
            // The 10 ms timer runs the first device scan just after Load returns, not inside it.
            tmrLoad.Enabled = true;
        }
        /// <summary>
        /// Every selection change, including those made by code in UpdateDeviceList, re-reads the
        /// device and sets the buttons.
        /// </summary>
        private void lstDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            Cursor savecursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            if (lstDevice.SelectedIndex >= 0)
                UpdateDeviceInfo((TTRDeviceItem)lstDevice.SelectedItem);
            else
                ClearDeviceInfo();
            Cursor.Current = savecursor;
        }

        #region Form Utilities
        /// <summary>
        /// Shown when nothing is selected; it clears any previous device's rows.
        /// </summary>
        private void ClearDeviceInfo()
        {
            lstDetail.UpdateStatus("No Device Selected", HeaderFont, Brushes.Black);
        }
        /// <summary>
        /// Lists devices again and tests whether the given device is still among them; a listing
        /// failure counts as not available.
        /// </summary>
        private bool VerifyDeviceAvailable(TTRDevice device)
        {
            List<TTRDevice> Devices;
            ttr ttb = new ttr();
            try
            {
                Devices = ttb.ListDevices();
            }
            catch (TTR_Exception)
            {
                return false;
            }

            for (int i = 0; i < Devices.Count; i++)
            {
                // Relies on TTRDevice equality as the ttr library defines it.
                if (device == Devices[i])
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Turns the Connect and Update buttons on or off. Enter maps to Connect only once it has
        /// been enabled, and Escape always maps to Cancel.
        /// </summary>
        private void SetButtons(bool Ok, bool Update)
        {
            btnOK.Enabled = Ok;
            btnUpdate.Enabled = Update;
            if (Ok)
            {
                // AcceptButton is not cleared when Ok is false, so a button assigned earlier stays
                // the Enter target.
                this.AcceptButton = btnOK;
            }
            this.CancelButton = btnCancel;
        }
        #endregion

        #region Device Info Display
        /// <summary>
        /// Reads the version and identity with up to two attempts, maps the support level to text
        /// and buttons, and shows detailed status only for fully supported devices. Comm and ID are
        /// reset first, so a failed read leaves the item on the erase update path.
        /// </summary>
        private void UpdateDeviceInfo(TTRDeviceItem deviceitem)
        {
            ttr ttb = new ttr();
            List<StatusList.lineitem> lines = new List<StatusList.lineitem>();

            DeviceIdentify ID = null;
            ttr.DeviceInfo DevInfo = null;
            ttr.DeviceStatus DevStatus = null;
            ttr.DeviceAlerts DevAlerts = null;
            ttr.DeviceConfig DevConfig = null;
            ttr.DeviceCaps DevCaps = null;
            ttr.DevicePassword DevPasswd = null;
            double PBat = 0;
            VersionInfo FirmwareVersion = null;

            TTRDevice device = deviceitem.Device;
            
            deviceitem.Comm = false;
            deviceitem.ID = null;

            // Example: the first failure leaves 1 try and waits a second; the second failure
            // reaches 0 and shows the unavailable message with only Update enabled.
            int Tries = 2;

            while (true)
            {
                try
                {
                    //
                    // DON'T TRY TO GET THE STATUS INFORMAITON THROUGH DLL SUPPORT.
                    // THIS WILL OPEN THE USBHID AND LOCK OUT THE FIRMWARE VERSION CHECK
                    //
                    FirmwareVersion = ttb.GetFirmwareVersion(device);
                    ID = ttb.Identify(device);
                    // Both reads succeeded, so the retry loop ends.
                    break;
                }
                catch (TTR_Exception)
                {
                    //
                    // CHECK THE DEVICE LIST TO SEE IF THE ERROR IS DUE TO A REMOVED DEVICE
                    //
                    if (!VerifyDeviceAvailable(device))
                    {
                        // A removed device rebuilds the list, which fires SelectedIndexChanged and
                        // re-enters this method for the new selection, so its buttons are set last.
                        SetButtons(false, false);
                        UpdateDeviceList();
                        return;
                    }
                    else
                    {
                        //
                        // WAIT A FEW TIMES TO SEE IF THE DEVICE BECOMES RESPONSIVE
                        //
                        Thread.Sleep(1000);
                        Tries--;
                        if (Tries == 0)
                        {
                            // The rows are shown and Update is enabled, because a device that
                            // won't talk may still be reflashed.
                            lines.Add(new StatusList.lineitem(0, HeaderFont, "Device Support", Brushes.Black, "Unavailable", Brushes.Red, true));
                            lines.Add(new StatusList.lineitem(0, BodyFont, "Unable to communicate with the selected device,", Brushes.Black, "", Brushes.Black, true));
                            lines.Add(new StatusList.lineitem(0, BodyFont, "please run update.", Brushes.Black, "", Brushes.Black, true));
                            lstDetail.UpdateStatus(lines);
                            SetButtons(false, true);
                            return;
                        }
                    }
                }                
            }

            // Stored on the item so BackupAndUpdateDeviceFirmware can choose its plan without
            // asking the device again.
            deviceitem.ID = ID;
            deviceitem.Comm = true;

            //
            // THIS WILL NORMALLY CAUSE PROBLEMS WHEN CHECKING FIRMWARE, BUT WE OVERRIDE
            // TO ACCOMODATE PUTTING THE DEVICE INTO SCRIM DETECTION MODE
            //
            FirmwareVersion.IgnoreBuild = true;

            // Each case either returns with its own rows and buttons, or (for FullUpdate and Full)
            // sets the buttons and goes on to the full status read below.
            switch (VerifySupportedVersion(FirmwareVersion))
            {
                case SupportLevel.NoneTooOld:
                    // NoneTooOld and DownloadOnly show the same text and buttons; they differ only
                    // in how BackupAndUpdateDeviceFirmware updates.
                    lines.Add(new StatusList.lineitem(0, HeaderFont, "Device Support", Brushes.Black, "Limited", Brushes.Red, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "The selected device needs to be updated in order to enable", Brushes.Black, "", Brushes.Black, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "full support with this version of Valdevia.", Brushes.Black, "", Brushes.Black, true));
                    lines.AddRange(MakeID(ID));
                    lstDetail.UpdateStatus(lines);
                    SetButtons(false, true);
                    return;

                case SupportLevel.DownloadOnly:
                    lines.Add(new StatusList.lineitem(0, HeaderFont, "Device Support", Brushes.Black, "Limited", Brushes.Red, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "The selected device needs to be updated in order to enable", Brushes.Black, "", Brushes.Black, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "full support with this version of Valdevia.", Brushes.Black, "", Brushes.Black, true));
                    lines.AddRange(MakeID(ID));
                    lstDetail.UpdateStatus(lines);
                    SetButtons(false, true);
                    return;

                // The first row is added here, and the remaining rows are added after the
                // connection below.
                case SupportLevel.FullUpdate:
                    lines.Add(new StatusList.lineitem(0, HeaderFont, "Device Support", Brushes.Black, "Full", Brushes.Green, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "There is an update available for the selected device.", Brushes.Black, "", Brushes.Black, true));
                    SetButtons(true, true);
                    break;

                case SupportLevel.Full:
                    lines.Add(new StatusList.lineitem(0, HeaderFont, "Device Support", Brushes.Black, "Full", Brushes.Green, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "There are no device updates available for the selected device", Brushes.Black, "", Brushes.Black, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "at this time.", Brushes.Black, "", Brushes.Black, true));
                    SetButtons(true, false);
                    break;

                default:
                    lines.Add(new StatusList.lineitem(0, HeaderFont, "Device Support", Brushes.Black, "None", Brushes.Red, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "The selected device is newer that what is supported by this", Brushes.Black, "", Brushes.Black, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "version of Valdevia. Please visit www.devicemaker.example to download", Brushes.Black, "", Brushes.Black, true));
                    lines.Add(new StatusList.lineitem(0, BodyFont, "an updated version of Valdevia.", Brushes.Black, "", Brushes.Black, true));
                    lines.AddRange(MakeID(ID));
                    lstDetail.UpdateStatus(lines);
                    SetButtons(false, false);
                    return;
                    
            }

            // CONNECT TO THE DEVICE
            bool Connected = false;
            try
            {
                // May show the password prompt; a cancel leaves Connected false, and the
                // protected-device text is shown instead.
                if (TTRConnect(ref ttb, deviceitem, true))
                {
                    // Identifies again over the open connection, so the rows show this fresh ID
                    // rather than the one read earlier.
                    ID = ttb.Identify();
                    DevInfo = ttb.GetDeviceInfo();
                    DevStatus = ttb.GetDeviceStatus();
                    DevAlerts = ttb.GetAlerts();
                    DevConfig = ttb.GetDeviceConfig();
                    DevCaps = ttb.GetDeviceCaps();
                    DevPasswd = ttb.GetDevicePassword();                    
                    PBat = ttb.GetPercentBat();
                    ttb.Disconnect();

                    Connected = true;
                }

            }
            catch (TTR_Exception ex)
            {
                // On a device error, the rows built so far are not shown, and the buttons keep the
                // state set above.
                MessagePopup.Show(this, string.Format("Could not get device information: {0}", ex.Message));
                return;
            }
            finally
            {
                // Runs even after the explicit Disconnect above, so every exit from the try closes
                // the link.
                ttb.Disconnect();
            }
            
            if (Connected)
            {
                lines.AddRange(MakeInfo(PBat, DevStatus, DevAlerts, DevInfo, ID, DevConfig, DevCaps, DevPasswd, ""));
            }
            else
            {
                lines.AddRange(MakeID(deviceitem.ID));
                lines.Add(new StatusList.lineitem(10, HeaderFont, "Device Status", Brushes.Black, "", Brushes.Black, true));
                lines.Add(new StatusList.lineitem(0, BodyFont, "The device is password protected, detailed status information", Brushes.Black, "", Brushes.Black, true));
                lines.Add(new StatusList.lineitem(0, BodyFont, "not available.", Brushes.Black, "", Brushes.Black, true));
            }
            
            
            lstDetail.UpdateStatus(lines);
        }
        /// <summary>
        /// Connects with the cached password, and asks for one only when the device reports it is
        /// locked. ERR_LOCKED (9) is treated as a wrong password: the cache is cleared and the loop
        /// asks again. Other device errors rebuild the list and are rethrown. Returns false only
        /// when the user cancels.
        /// </summary>
        private bool TTRConnect(ref ttr tt, TTRDeviceItem device, bool EnPasswdDisable)
        {
            // One prompt object is reused for every retry in the loop; its fields are reset each
            // time a fresh password is needed.
            Passwd Pdlg = new Passwd();
            Pdlg.Password = "";
            Pdlg.DisablePassword = false;
            Pdlg.ShowDisablePassword = EnPasswdDisable;
            ttr.DeviceStatus Status;
            ttr.DevicePassword Password;

            while (true)
            {
                try
                {
                    // A cached password is tried without checking the lock first. If it is wrong,
                    // the ERR_LOCKED path clears it and retries.
                    if (device.Password == "")
                    {
                        Pdlg.Password = "";
                        Pdlg.DisablePassword = false;
                        if (tt.IsDeviceLocked(device.Device))
                        {
                            if (Pdlg.ShowDialog() == DialogResult.Cancel)
                            {
                                return false;   // USER CANCELED
                            }
                            else
                            {
                                device.Password = Pdlg.Password;
                            }
                        }
                    }
                    tt.Connect(device.Device, device.Password);
                    // DisablePassword can only be true when the prompt was shown in this call and
                    // the user chose it; the device's password is then turned off once the
                    // connection is open.
                    if (Pdlg.DisablePassword)
                    {
                        Password = new ttr.DevicePassword();
                        Password.enabled = false;
                        tt.SetDevicePassword(Password);
                    }

                    Status = tt.GetDeviceStatus();
                    // A device left streaming has streaming stopped and its LED reset, so every
                    // connection starts out of streaming mode.
                    if (Status.State == ttr.MonitorState.Live_Streaming)
                    {     // IF THE STATE WENT TO LIVE OUT OF START WELL, IF WESVALDEVIA COMES UP
                        // BEFORE THE DEVICE IS DISCONNECTED(?) AND IT'S LEFT STREAMING MODE
                        tt.SampleStreamingEnable(false);
                        tt.SetLED(SensorDevice.LED_CMD_RESET, SensorDevice.LED_PRIO_COMMAND, SensorDevice.LED_NONE, 0, 0, 0);

                    }
                    // Runs on every successful connection, just before returning.
                    tt.SetAccelSleep(false);
                    return true;
                }
                catch (TTR_Exception ex)
                {
                    // Error code 9 means the password was refused; the loop then prompts again
                    // without limit until it succeeds or the user cancels.
                    if (ex.ErrorCode == TTR_Exception.ERR_LOCKED)
                    {
                        MessagePopup.Show(this, "Invalid Password, please try again");
                        device.Password = "";
                    }
                    else
                    {
                        // Any other device error rebuilds the device list before the error is
                        // rethrown, which also re-runs UpdateDeviceInfo for the new selection.
                        UpdateDeviceList();
                        throw ex;

                    }
                }
            }
        }

        /// <summary>
        /// Adds a header row with no value.
        /// </summary>
        private void AddSectionHeader(List<StatusList.lineitem> props, string Header)
        {
            props.Add(new StatusList.lineitem(10, HeaderFont, Header, Brushes.Black, "", Brushes.Black, true));
        }
        /// <summary>
        /// Shortcut for a row whose value is drawn in black.
        /// </summary>
        private void AddItem(List<StatusList.lineitem> props, string Name, string Value)
        {
            AddItem(props, Name, Value, Brushes.Black);
        }
        private void AddItem(List<StatusList.lineitem> props, string Name, string Value, Brush ValueBrush)
        {
            props.Add(new StatusList.lineitem(0, BodyFont, Name, Brushes.Black, Value, ValueBrush));
        }
        /// <summary>
        /// Builds a header and four rows from the identity alone, with no connection needed;
        /// UpdateDeviceInfo uses it when full status can't be read. The id must not be null.
        /// </summary>
        private List<StatusList.lineitem> MakeID(DeviceIdentify id)
        {
            List<StatusList.lineitem> lines = new List<StatusList.lineitem>();
            AddSectionHeader(lines, "Device Info");
            AddItem(lines, "Device Type", id.DeviceTypeName());
            AddItem(lines, "Serial Number", id.SerialNumber);
            AddItem(lines, "Firmware Version", id.FirmwareVersion.VersionString());
            AddItem(lines, "Hardware Version", string.Format("{0}", id.DeviceRevision));
            return lines;
        }
        /// <summary>
        /// Adds the manufacture date to the identity rows; status, battery, memory and alerts are
        /// added only when the device type code is 0x01. The caps, passwd and notes parameters are
        /// not read here.
        /// </summary>
        private List<StatusList.lineitem> MakeInfo(double pbat, ttr.DeviceStatus status, ttr.DeviceAlerts alerts, ttr.DeviceInfo info, DeviceIdentify id, ttr.DeviceConfig config, ttr.DeviceCaps caps, ttr.DevicePassword passwd,string notes)
        {
            List<StatusList.lineitem> lines = new List<StatusList.lineitem>();

            // DEVICE INFORMATION
            lines.AddRange(MakeID(id));
            AddItem(lines, "Date of Manufacture", info.DateOfManufacture);

            if (id.DeviceType == 0x01)
            {
                // DEVICE STATUS
                AddSectionHeader(lines, "Device Status");
                string ss = "Tracking Status";
                switch (status.State)
                {
                    case ttr.MonitorState.Idle:
                        AddItem(lines, ss, "Idle");
                        break;
                    case ttr.MonitorState.Wait_Trigger:
                        // Example: remote start with a delay gives "Remote / Delayed"; remote with
                        // delay 0 gives "Remote"; otherwise, even with neither flag set, it shows
                        // "Delayed".
                        if (config.Remote_Start && config.Delayed_Start != 0)
                            AddItem(lines, ss, "Waiting - Remote / Delayed Start");
                        else if (config.Remote_Start)
                            AddItem(lines, ss, "Waiting - Remote Start");
                        else
                            AddItem(lines, ss, "Waiting - Delayed Start");
                        break;
                    case ttr.MonitorState.Wait_Preprocess:
                        AddItem(lines, ss, "Waiting - PreProcessing");
                        break;
                    case ttr.MonitorState.Monitor_Record:
                        AddItem(lines, ss, "Monitoring");
                        break;
                    case ttr.MonitorState.Live_Streaming:
                        AddItem(lines, ss, "Streaming");
                        break;
                    default:
                        AddItem(lines, ss, "Unknown");
                        break;
                }

                // pbat is treated as a fraction, so 0.876 shows as "88%".
                AddItem(lines, "Battery Level", string.Format("{0:0}%", pbat * 100.0));

                if (config.Data_Enable)
                {
                    // Example: 250 of 1000 pages used is 0.25, shown as "75%" free.
                    double Used = (double)status.Data_Flash_Count / config.Data_Flash_Max_Pages;
                    AddItem(lines, "Free Data Memory", string.Format("{0:0}%", 100.0 - (Used * 100.0)));
                }
                if (config.Event_Enable)
                {
                    double Used = (double)status.Event_Flash_Count / config.Event_Flash_Max_Pages;
                    AddItem(lines, "Free Event Memory", string.Format("{0:0}%", 100.0 - (Used * 100.0)));
                }
                // An empty string means no alert flags are set, and it is shown as "none".
                string Alert = AlertString(alerts);
                AddItem(lines, "Triggered Alerts", string.Format("{0}", Alert == "" ? "none" : Alert));
            }

            return lines;
        }
        /// <summary>
        /// Joins the names of the set flags with ", " in the fixed order below. Example: Full_Data
        /// and Orientation give "Full Data, Orientation"; with no flags set, the result is "".
        /// </summary>
        private string AlertString(ttr.DeviceAlerts alerts)
        {
            List<string> list = new List<string>();
            String ret = "";

            if (alerts.Full_Data) list.Add("Full Data");
            if (alerts.Full_Event) list.Add("Full Event");
            if (alerts.Power_Cycle) list.Add("Power Cycle");

            if (alerts.XAxis_Max) list.Add("XAxis Max");
            if (alerts.XAxis_Min) list.Add("XAxis Min");
            if (alerts.XAxis_Average) list.Add("XAxis Average");
            if (alerts.XAxis_ThresholdCount) list.Add("XAxis Threshold Count");

            if (alerts.YAxis_Max) list.Add("YAxis Max");
            if (alerts.YAxis_Min) list.Add("YAxis Min");
            if (alerts.YAxis_Average) list.Add("YAxis Average");
            if (alerts.YAxis_ThresholdCount) list.Add("YAxis Threshold Count");

            if (alerts.ZAxis_Max) list.Add("ZAxis Max");
            if (alerts.ZAxis_Min) list.Add("ZAxis Min");
            if (alerts.ZAxis_Average) list.Add("ZAxis Average");
            if (alerts.ZAxis_ThresholdCount) list.Add("ZAxis Threshold Count");

            if (alerts.VM_Max) list.Add("VM Max");
            if (alerts.VM_Average) list.Add("VM Average");
            if (alerts.VM_ThresholdCount) list.Add("VM Threshold Count");

            if (alerts.Orientation) list.Add("Orientation");
            if (alerts.Temperature_Low) list.Add("Temperature Low");
            if (alerts.Temperature_High) list.Add("Temperature High");
            if (alerts.Near_ZeroG) list.Add("Near ZeroG");
            if (alerts.Peak_Width) list.Add("Peak Width");


            for (int i=0; i<list.Count; i++)
            {
                ret += list[i];
                // A separator is added only between items, so the string has no trailing comma.
                if (i + 1 < list.Count) ret+= ", ";
            }

            return ret;
        }
        #endregion

        /// <summary>
        /// Rebuilds the list, then selects the device that was selected before (same name and
        /// serial) or else the first one. The selection change runs UpdateDeviceInfo, which sets
        /// the buttons.
        /// </summary>
        private void UpdateDeviceList()
        {
            string LastSN = "";
            string LastDevice = "";

            if (lstDevice.SelectedIndex >= 0)
            {
                // The name and serial are saved before CreateDeviceList clears the items.
                LastDevice = ((TTRDeviceItem)lstDevice.SelectedItem).Device.DeviceName;
                LastSN = ((TTRDeviceItem)lstDevice.SelectedItem).Device.SerialNumber;
            }

            Cursor SaveCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            CreateDeviceList();
            Cursor.Current = SaveCursor;

            if (lstDevice.Items.Count > 0)
            {
                lstDevice.Enabled = true;
                if (LastDevice != "")
                {
                    for (int i = 0; i < lstDevice.Items.Count; i++)
                    {
                        if (((TTRDeviceItem)lstDevice.Items[i]).Device.DeviceName == LastDevice &&
                                ((TTRDeviceItem)lstDevice.Items[i]).Device.SerialNumber == LastSN)
                        {
                            // Returns at once so the fallback to index 0 below doesn't override
                            // this match.
                            lstDevice.SelectedIndex = i;
                            return;
                        }
                    }
                    lstDevice.SelectedIndex = 0;
                }
                else
                {
                    lstDevice.SelectedIndex = 0;
                }
            }
            else
            {
                // The placeholder is a plain string, not a TTRDeviceItem, so the list is disabled
                // to keep it from being selected and cast.
                lstDevice.Enabled = false;
                lstDevice.SelectedIndex = -1;
                lstDevice.Items.Add("No Devices Found");
                ClearDeviceInfo();
                SetButtons(false, false);
            }
        }
        /// <summary>
        /// Clears and refills the list with one item per device, with Comm false and no password.
        /// On a device or driver-load error a message is shown and the list stays empty.
        /// </summary>
        private void CreateDeviceList()
        {
            ttr ttb = new ttr();
            List<TTRDevice> devices = null;

            // The items are cleared before the listing, so a listing failure leaves nothing stale
            // behind.
            lstDevice.Items.Clear();

            try
            {
                devices = ttb.ListDevices();
                foreach(TTRDevice tt in devices)
                {
                    TTRDeviceItem it = new TTRDeviceItem();
                    it.Device = tt;
                    it.ID = null;
                    lstDevice.Items.Add(it);
                }
            }
            catch (TTR_Exception ex)
            {
                MessagePopup.Show(this, string.Format("Unable to build device list: {0}", ex.Message));
            }
            catch (DllNotFoundException)
            {
                MessagePopup.Show(this, "No device interface drivers are installed.");
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            UpdateDeviceList();
        }
        private void tmrLoad_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first, so the device scan runs only once.
            tmrLoad.Enabled = false;
            UpdateDeviceList();
        }
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal form.
            DialogResult = DialogResult.Cancel;
        }
        /// <summary>
        /// Opens the connection the caller will use, with the same password handling as elsewhere;
        /// a cancel leaves the dialog open, and on success it closes with OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (lstDevice.SelectedIndex < 0) return;
            ttr ttb = new ttr();
            try
            {   
                if (!TTRConnect(ref ttb, (TTRDeviceItem)lstDevice.SelectedItem, true))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                MessagePopup.Show(this, string.Format("Unable to connect to device: {0}", ex.Message));
                return;
            }

            // The connection is handed over still open; this form never disconnects it.
            ConnectedDevice = ttb;
            DialogResult = DialogResult.OK;
        }
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            if (lstDevice.SelectedIndex >= 0)
            {
                Cursor SaveCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                BackupAndUpdateDeviceFirmware((TTRDeviceItem)lstDevice.SelectedItem);
                // Rescans afterwards so the detail rows and buttons show the device's new firmware
                // state.
                UpdateDeviceList();
                Cursor.Current = SaveCursor;
            }
        }


        #endregion

        
    }
}
