/*
 * Programs device firmware through a download dialog that hides Cancel, writes Data with progress
 * reporting, then stores the two-byte crc at 0x1000.
 */
using Dormelia;
using Downloader;
namespace Valdevia
{
	public class UpdateFirmware : Download
	{
		public byte[] Data;
		public ttrbsl ttb;
		public ushort crc;
		
		protected override void DownloadLoad()
		{
			Text="Device Update";
			btnCancel.Visible=false;
		}
		protected override void DownloadData()
		{
			// The crc is stored high byte first, so 0x12AB becomes 0x12, 0xAB.
			byte[] FinalCRC= new byte[2];
			FinalCRC[0]=(byte)(crc>>8 & 0xff);
			FinalCRC[1]=(byte)(crc & 0xff);
			ttb.BSL_ProgramDevice(Data,this.OnDownloadProgress_th,null);
			ttb.BSL_WriteMemory(0x1000,2,FinalCRC);
		}
	}
}
