using System.Collections.Generic;
using System.IO;
using PluginInterface;

namespace Valdevia.Tests
{
	/// <summary>
	/// A document host for the document and view tests that run without the main window: it
	/// keeps the views by tab name.
	/// </summary>
	public class Host : IHost
	{
		public Dictionary<string, IViewer> Views = new Dictionary<string, IViewer>();
		public void DeviceConnectionChanged(bool con) { }
		public void DeviceStatusUpdate(string status) { }
		public bool PreNewDocument() { return true; }
		public bool NewDocument(IDocument newdoc) { return true; }
		public void AddView(IViewer view, string TabName) { Views.Add(TabName, view); }
		public void RemoveView(IViewer view) { Views.Clear(); }
		public void SetView(IViewer view) { }
		public void DocumentNotify(DocumentNotifyConditions cond) { }

		/// <summary>A path named name in a new empty temp folder.</summary>
		public static string TempFile(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, name);
		}
	}
}
