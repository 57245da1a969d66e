using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObdaLin;
using Xunit;

namespace Valdevia.Tests
{
	public class ObdaLinHelperTests
	{
		private static readonly uint[][] Kinds =
		{
			new uint[] { (uint)DeviceType.GP1, (uint)DormeliaFileType.GP1EpochData, (uint)FileTypeVersion.GP1EpochData_1_2 },
			new uint[] { 1, 4, 0 },	// GPx stream data
			new uint[] { 1, 1, 2 },	// GP1Legacy epoch data
		};

		private static string WriteFile(int kind)
		{
			string path = Path.GetTempFileName();
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				if (kind < 2)
					SNRFileUtilities.Write_SNR_Header(w, Kinds[kind][0], Kinds[kind][1], Kinds[kind][2], "doc");
				else	// the 15 bytes GP1Legacy writes: SNR, then big-endian version, device, file type
					w.Write(new byte[] { (byte)'S', (byte)'N', (byte)'R', 0, 0, 0, 2, 0, 0, 0, 1, 0, 0, 0, 1 });
				w.Write((byte)0xA5);
			}
			return path;
		}

		[Fact]
		public void SNRHeader_EachKindReadsBackAsItselfOnly_AndForeignFilesMatchNothing()
		{
			for (int k = 0; k < Kinds.Length; k++)
			{
				string path = WriteFile(k);
				for (int j = 0; j < Kinds.Length; j++)
					Assert.Equal(j == k, SNRFileUtilities.Read_SNR_FileHeader(path).Compare(Kinds[j][0], Kinds[j][1], Kinds[j][2]));
				using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
				{
					SNRFileUtilities.SNRHeader h = SNRFileUtilities.Read_SNR_Header(r);
					Assert.Equal(Kinds[k][2], h.FileTypeVersion);
					// The header is read exactly: the next byte is the caller's.
					Assert.Equal(0xA5, r.ReadByte());
				}
				File.Delete(path);
			}
			string foreign = Path.GetTempFileName();
			foreach (byte[] content in new[] { new byte[0], new byte[] { (byte)'S', (byte)'N' }, new byte[] { (byte)'S', (byte)'N', (byte)'R', 1, 1 }, new byte[] { 0x1F, 0x8B, 8, 0 } })
			{
				File.WriteAllBytes(foreign, content);
				SNRFileUtilities.SNRHeader h = SNRFileUtilities.Read_SNR_FileHeader(foreign);
				foreach (uint[] kind in Kinds)
					Assert.False(h.Compare(kind[0], kind[1], kind[2]));
			}
			File.Delete(foreign);
			Assert.False(SNRFileUtilities.Read_SNR_FileHeader(foreign).Compare(1, 4, 0));
		}

		[Fact]
		public void BitPacker_StreamSampleRoundTripsAtFullWidth()
		{
			foreach (int v in new[] { -131072, 131071, -1, 0, 1234 })
			{
				BitPacker bp = new BitPacker();
				bp.Pack_s32(v, 18);
				bp.Pack_s32(-v / 2, 18);
				bp.Pack_s32(v == 0 ? -131072 : 131071, 18);
				bp.Pack_u16(1023, 10);
				byte[] sample = bp.ToArray();
				Assert.Equal(8, sample.Length);
				BitExtractor bx = new BitExtractor(sample);
				Assert.Equal(v, bx.Extract_s32(18));
				Assert.Equal(-v / 2, bx.Extract_s32(18));
				Assert.Equal(v == 0 ? -131072 : 131071, bx.Extract_s32(18));
				Assert.Equal(1023, bx.Extract_u16(10));
			}
		}

		[Fact]
		public void StripFileName_DropsWhatAFileNameCannotHold()
		{
			Assert.Equal("Site A 12.5 run", Utilities.StripFileName(" Site <A>: 12.5/\\ \"run\"?*|\t\n"));
			Assert.Equal("", Utilities.StripFileName("?/ :*"));
		}

		[Fact]
		public void MessagePopup_WithMessageBoxButtonsYesNo_ShowsYesAndNo()
		{
			// OK is pressed only if a wrong button set shows it, so the test fails instead of waiting.
			using (DialogAnswer.Press<MessageDlg>("OK"))
			using (DialogAnswer a = DialogAnswer.Press<MessageDlg>("No"))
			{
				Assert.Equal(DialogResult.No, MessagePopup.Show(null, "Continue?", "Valdevia", MessageBoxButtons.YesNo));
				Assert.Equal(new[] { "No", "Yes" }, a.SeenButtons.OrderBy(t => t));
			}
		}
	}
}
