using System;
using System.IO;

namespace Valdevia.Tests
{
	/// <summary>
	/// A fresh device on the stand-in (stubs/ftd2xx): its own memory folder under the temp folder
	/// and its own serial. Dispose removes the folder and puts the previous settings back. The
	/// stand-in reads both settings whenever the device is listed or opened, so create one before
	/// the first driver call.
	/// </summary>
	public sealed class StandIn : IDisposable
	{
		public const uint DevID = 0x0403B938;
		public readonly string Folder;
		public readonly string Serial;
		private readonly string oldFolder = Environment.GetEnvironmentVariable("FTD2XX_STANDIN_DIR");
		private readonly string oldSerial = Environment.GetEnvironmentVariable("FTD2XX_STANDIN_SERIAL");

		public StandIn(string serial = "DG123456")
		{
			Folder = Path.Combine(Path.GetTempPath(), "ftd2xx-standin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			Serial = serial;
			Environment.SetEnvironmentVariable("FTD2XX_STANDIN_DIR", Folder);
			Environment.SetEnvironmentVariable("FTD2XX_STANDIN_SERIAL", Serial);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("FTD2XX_STANDIN_DIR", oldFolder);
			Environment.SetEnvironmentVariable("FTD2XX_STANDIN_SERIAL", oldSerial);
			Directory.Delete(Folder, true);
		}
	}
}
