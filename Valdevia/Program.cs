using System;
using System.Windows.Forms;
using ObdaLin;

namespace Valdevia
{
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			try {
				OperatingSystem os = Environment.OSVersion;
				bool IsSupported=true;
				// The NT family at major version 5 or higher passes, and so does Unix (Mono), so
				// Windows 9x and NT 4 are refused.
				if (os.Platform == PlatformID.Win32NT) {
					if (os.Version.Major < 5) {
						IsSupported=false;
					}
				}
				else if (os.Platform != PlatformID.Unix) {
					IsSupported=false;
				}
				if (IsSupported==false)
				{
					System.Windows.Forms.MessageBox.Show("This version of windows is not supported by this software, it requires Windows 2000 SP4 or Windwos XP or newer");
					return;
				}
			
				Application.EnableVisualStyles();
				// Must run before any window is created, so it comes before Application.Run.
				Application.SetCompatibleTextRenderingDefault(false);

				Application.Run(new frmWare());
			}
			catch(Exception exception)
			{
				// Any exception from startup or the running form ends here and is shown as text,
				// then the program exits.
				MessagePopup.Show(null,exception.ToString());
			}
		}
	}
}
