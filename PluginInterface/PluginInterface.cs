#define Override

#if Override 
using System.Windows.Forms;
#endif


namespace PluginInterface
{							// So that doc can reference this as PluginInterface.PluginInterface
    public class PluginInterface
    {
    }

    public enum DocumentNotifyConditions
    {
        Attach,						// we are alerting the device host (usually the device but the doc can be there in secondary mode) that a document has been attached
        Detach,						// "             has been detached
        Changed,					// the document is informing us that it has been changed (but it may not have been saved to disk yet).
        Opened = Attach, Attached = Attach, DocumentAvailable = Attach,	// names the documents and the host use for the same conditions
        Closed = Detach, Detaching = Detach, DocumentClosed = Detach,
        DocumentChanged = Changed, DocumentChange = Changed,
    };

    /* Device - is a device that can be attached to a host (toplevel user interface)
     *  IDevices are used to attach to the actual hardware and monitor and control its
     *  operation. They can optionally also attach to an IDocument so that the document
     *  can drive and upload the hardware.
     */

    /* Device overview.
     * 
     * Device only - device connects to hardware (usually via serial port). Document is only
     * to edit it's document. Upload driven by device toolbar or menus.
     * 
     * Device with doc - as above, but doc has a plug-in and constructor that takes the IDevice
     * as parameter - for cross linking
     * 
     * Device (simulator) only - simulate usage without any real hardware
     */


	public interface IDevice 
	{
		string DeviceName {get;}									 // Name of this device that will appear in the tree
		IHost DeviceHost {get; set;}								// Parent will set this along with views, after you return from constructor
		bool DeviceConnected();
		void DeviceDisconnect();
		System.Collections.Generic.List<ToolStripItem> GetDeviceMenu();
		System.Collections.Generic.List<ToolStripItem> GetDeviceToolBar();
		bool DocumentAttach(IDocument newdoc);					// return true if ok, false if not (e.g. wrong type of doc/device combo)
		void DocumentDetach();
      
	}

	public interface IDocument
	{
		string DocumentName {get; }									// User reference name - filemenu excludes this. works in tree
		IHost DocumentHost {get; set;}
		ToolStripItem GetDocumentMenu();
		System.Collections.Generic.List<ToolStripItem> GetDocumentToolBar();
		bool DocumentReadOnly {get;}								// Can user edit (getter only)
		void DeviceAttach(IDevice dev);							// Will be called if the doc added/linked to a device that has its own plug-in.
		void DeviceDetach();
        void Close();

		bool DocumentChanged {get;}									// true if the doc needs to be saved.
		string DocumentFileName {get;set;}								// Filename for save (full path and filename or null), can set
		string SuggestFileName {get;}								// Suggested filename for save as <name>.<seqno>.<ext> or null
		bool SaveFile();
		bool SupportExport {get;}									// Whether this document type supports 'Export' to filename e.g. image to jpeg etc.
		bool ExportFile(string FileName);							// Export file to specified file name.
        bool OpenFile(string FileName);                             // Return true if file opened ok, usually goes onto viewer
        bool CanOpenFile(string FileName);                          // Is the file going to open ok (check extension mainly)
	}

	public interface IHost			// should be passed to the plug-in as a callback object, so they can use it at ay time
	{
        void DeviceConnectionChanged(bool con);                 // connected or not
        void DeviceStatusUpdate(string status); 

		bool PreNewDocument();			// Pre-warn host that it needs to create tree item for new doc. Must ask this before 'new'.
		bool NewDocument(IDocument newdoc);		// Return true if ok or false if not compatible

		void AddView(IViewer view, string TabName);		// Viewer for above doc, or null if doc navigator only type plug-in
        void RemoveView(IViewer view);          // delete a particular view, can be view for any doc & device
        void SetView(IViewer view);             // set the view to the active doc/device given only a view
		void DocumentNotify(DocumentNotifyConditions cond);		// Tell the host that the doc has changed, or attached, or detached (hard linked)
	}


	public interface IViewer		// assumption is a viewer cannot add views itself, just an IDevice or IDocument can.
	{
		string ViewerName {get;}									// One of several allows several to be held in 'tab' pages for single doc
		IHost ViewerHost {get; set;}				// can use to notify of document changes
		ToolStripItem GetViewerMenu();
		System.Collections.Generic.List<ToolStripItem> GetViewerToolBar();
		Control ViewerControl  {get;}
		bool SupportPrint {get;}									// Print or preview support
		bool PrintView(bool preview);
	}

}
