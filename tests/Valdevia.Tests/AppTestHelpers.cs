using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dormelia;
using ObdaLin;

namespace Valdevia.Tests
{
	/// <summary>
	/// Answers every ObdaLin message popup, as a user would, and keeps their texts: Yes to a
	/// question, OK otherwise, unless the answer (Reply) is given.
	/// </summary>
	public sealed class Popups : IDisposable
	{
		private readonly Answer answer;
		public readonly List<string> Seen = new List<string>();
		public string Reply;

		public Popups()
		{
			// Never done: every popup is answered.
			answer = Answer.When<MessageDlg>(dlg =>
			{
				if (Answer.Click(dlg, Reply ?? "Yes") || Answer.Click(dlg, "OK"))
					Seen.Add(dlg.DisplayMessage);
				return false;
			});
		}

		public void Dispose()
		{
			answer.Dispose();
		}
	}

	/// <summary>
	/// Acts on the next visible form of type T from a timer on the calling thread, as a user
	/// would; act returns false to be asked again on the next tick. Message popups are answered
	/// only by an Answer for MessageDlg. An act that throws closes its form, so a test fails
	/// instead of hanging, and Dispose throws what it threw.
	/// </summary>
	public sealed class Answer : IDisposable
	{
		private readonly Timer timer = new Timer();
		public bool Done;
		private Exception error;

		public static Answer When<T>(Func<T, bool> act) where T : Form
		{
			Answer a = new Answer();
			a.timer.Interval = 50;
			a.timer.Tick += delegate
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (typeof(T) == typeof(MessageDlg) || !(f is MessageDlg)));
				if (form == null || a.Done) return;
				try { a.Done = act(form); }
				catch (Exception x) { a.error = x; a.Done = true; form.Close(); }
				if (a.Done) a.timer.Stop();
			};
			a.timer.Start();
			return a;
		}

		/// <summary>
		/// Presses the button with the text once it is enabled.
		/// </summary>
		public static Answer Press<T>(string text) where T : Form
		{
			return When<T>(f => Click(f, text));
		}

		public static bool Click(Form f, string text)
		{
			Button b = AllControls(f).OfType<Button>().FirstOrDefault(x => x.Text == text);
			if (b == null || !b.Enabled) return false;
			b.PerformClick();
			return true;
		}

		/// <summary>
		/// A user's click: it reaches a control as OnClick.
		/// </summary>
		public static void UserClick(Control c)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return AllControls(parent).OfType<T>().First(c => c.Name == name);
		}

		public static IEnumerable<Control> AllControls(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (Control g in AllControls(child)) yield return g;
			}
		}

		public void Dispose()
		{
			timer.Stop();
			timer.Dispose();
			if (error != null) throw new Exception("acting on the dialog failed", error);
		}
	}

	/// <summary>
	/// Reaches the program's own private members, as its handlers do.
	/// </summary>
	public static class Priv
	{
		private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

		public static object Call(object o, string name, params object[] args)
		{
			Type t = o as Type ?? o.GetType();
			return t.GetMethod(name, Flags, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o is Type ? null : o, args);
		}

		public static T Get<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, Flags).GetValue(o);
		}

		/// <summary>
		/// Runs the message loop until the condition holds or the seconds pass.
		/// </summary>
		public static bool WaitFor(Func<bool> done, double seconds = 20)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return done();
		}
	}

	/// <summary>
	/// What the factory and a recording leave on a stand-in device, put there through the
	/// driver's own writes or straight into its memory files.
	/// </summary>
	public static class Seed
	{
		public const int PageSize = 264;
		public const int DataPage = 256;

		/// <summary>
		/// Code memory holding only the firmware version, where the stand-in reads it.
		/// </summary>
		public static void Firmware(StandIn device, int major, int minor, int revision)
		{
			byte[] code = new byte[65536];
			code[0xFF80] = (byte)major;
			code[0xFF81] = (byte)minor;
			code[0xFF82] = (byte)revision;
			File.WriteAllBytes(Path.Combine(device.Folder, "code.bin"), code);
		}

		public static void Poke(StandIn device, string file, long offset, byte[] data)
		{
			using (FileStream f = new FileStream(Path.Combine(device.Folder, file), FileMode.Open, FileAccess.Write))
			{
				f.Seek(offset, SeekOrigin.Begin);
				f.Write(data, 0, data.Length);
			}
		}

		/// <summary>
		/// A recording of both recorders: three epoch records of X max (12 bits, centi-g) and
		/// temperature (16 bits, 1/128 degree), and two events of 60 and 5 samples.
		/// </summary>
		public static void Recording(StandIn device, int revision = 3)
		{
			Firmware(device, 0, 5, revision);
			ttr.DeviceConfig config = new ttr.DeviceConfig();
			config.Notes = "Bridge 7";
			config.Epoch = 60;
			config.Data_Enable = true;
			config.Event_Enable = true;
			config.Measurement_Enable.XAxis_Max = true;
			config.Measurement_Enable.Temperature = true;
			config.ER_Set_PreTrig_Time = 0.2;
			ttr tt = new ttr();
			tt.Connect(tt.ListDevices()[0], "");
			tt.SetDeviceConfig(config);
			tt.MonitorEnable(true, 60);
			tt.Disconnect();

			BitPacker bits = new BitPacker();
			for (int i = 0; i < 3; i++)
			{
				bits.Pack_s32(150 + i, 12);
				bits.Pack_s32(128 * 21 + 64 * i, 16);
			}
			Poke(device, "flash.bin", DataPage * PageSize, bits.ToArray());
			int first = DataPage + config.Data_Flash_Max_Pages;
			Poke(device, "flash.bin", (long)first * PageSize, EventPage(0, 50, 100));
			Poke(device, "flash.bin", (long)(first + 1) * PageSize, EventPage(1, 10, 100));
			Poke(device, "flash.bin", (long)(first + 2) * PageSize, EventPage(2, 5, 500));

			MonitorInfo(device, 1, 3, 3, 65);
		}

		/// <summary>
		/// The monitor info record a recording leaves: epoch, data pages and records, event pages
		/// and samples.
		/// </summary>
		public static void MonitorInfo(StandIn device, int dataPages, int records, int eventPages, int samples)
		{
			SensorDevice.cmdmaker rec = new SensorDevice.cmdmaker();
			rec.add_u16(60);
			rec.add_u16((ushort)dataPages);
			rec.add_u32((uint)records);
			rec.add_u16((ushort)eventPages);
			rec.add_u32((uint)samples);
			Poke(device, "fram.bin", 0x0C00, rec.ToArrayCRC());
		}

		/// <summary>
		/// A raw data page: CRC, page number, count, seconds from the init time, temperature, then
		/// samples whose X count is 2098.
		/// </summary>
		public static byte[] EventPage(int number, int count, uint offset)
		{
			SensorDevice.cmdmaker page = new SensorDevice.cmdmaker();
			page.add_u16((ushort)number);
			page.add_u16((ushort)count);
			page.add_u32(offset);
			page.add_s16(25 * 128);
			ttr.RawDataRecord sample = new ttr.RawDataRecord();
			sample.XCount = 2098;
			for (int i = 0; i < count; i++) page.add_array(sample.CreateDataRecord());
			page.add_pad(0, 252 - count * 5);
			return page.ToArrayCRC();
		}
	}
}

namespace Valdevia.Tests
{
	/// <summary>
	/// Valdevia's main window, shown, driven through its menus as a user does. Popups are answered
	/// (Yes, then OK) and kept in Popups.Seen.
	/// </summary>
	public sealed class App : IDisposable
	{
		public readonly frmWare Main = new frmWare();
		public readonly Popups Popups = new Popups();

		public App(params string[] commandLine)
		{
			Main.args = new[] { "Valdevia.exe" }.Concat(commandLine).ToArray();
			Main.Show();
			Priv.WaitFor(() => Main.Visible);
		}

		public PluginInterface.IDocument Document
		{
			get { return Priv.Get<PluginInterface.IDocument>(Main, "mDocument"); }
		}

		public PluginInterface.IDevice Device
		{
			get { return Priv.Get<PluginInterface.IDevice>(Main, "mDevice"); }
		}

		/// <summary>
		/// The menu item at the path of texts from the menu bar, e.g. "Device", "Protect", "Set Password".
		/// </summary>
		public ToolStripMenuItem Menu(params string[] path)
		{
			ToolStripItemCollection items = Priv.Get<MenuStrip>(Main, "ts_MenuStrip").Items;
			ToolStripMenuItem item = null;
			foreach (string text in path)
			{
				item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
				items = item.DropDownItems;
			}
			return item;
		}

		public void Click(params string[] path)
		{
			Menu(path).PerformClick();
		}

		public string[] Tabs
		{
			get { return Priv.Get<TabControl>(Main, "tabViewer").TabPages.Cast<TabPage>().Select(t => t.Text).ToArray(); }
		}

		public string StatusBar
		{
			get { return Priv.Get<ToolStripStatusLabel>(Main, "tsStat_Lab").Text; }
		}

		/// <summary>
		/// Device > Connect, and Connect in the dialog once the device is listed.
		/// </summary>
		public void Connect()
		{
			using (Answer.Press<Connect>("Connect"))
				Click("Device", "Connect");
		}

		public void Dispose()
		{
			// The document goes without the save prompt, the device through its menu.
			Priv.Call(Main, "CloseDocument");
			if (Device != null) Click("Device", "Disconnect");
			Main.Close();
			Main.Dispose();
			Popups.Dispose();
		}
	}
}
