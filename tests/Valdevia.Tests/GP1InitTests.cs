using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dormelia;
using Xunit;

namespace Valdevia.Tests
{
	public class GP1InitTests
	{
		private static GP1Init NewDialog()
		{
			GP1Init dlg = new GP1Init();
			dlg.config = new ttr.DeviceConfig();
			dlg.config.Data_Enable = true;
			dlg.config.Measurement_Enable.XAxis_Max = true;
			dlg.caps = new ttr.DeviceCaps();
			dlg.notes = "";
			dlg.passwd = new ttr.DevicePassword();
			return dlg;
		}

		/// <summary>Shows the dialog modally and runs act on it once it is up, as a user would.</summary>
		private static DialogResult Run(GP1Init dlg, Action act)
		{
			Exception err = null;
			int ticks = 0;
			using (Timer t = new Timer())
			{
				t.Interval = 50;
				t.Tick += delegate
				{
					if (!dlg.Visible) return;
					// A dialog still up long after act has run is closed, so a test fails, not hangs.
					if (ticks++ > 0) { if (ticks > 40) dlg.Close(); return; }
					try { act(); }
					catch (Exception x) { err = x; dlg.Close(); }
				};
				t.Start();
				DialogResult r = dlg.ShowDialog();
				if (err != null) throw new Exception("acting on the dialog failed", err);
				return r;
			}
		}

		private static T Find<T>(Control parent, string name) where T : Control
		{
			return DialogAnswer.AllControls(parent).OfType<T>().First(c => c.Name == name);
		}

		private static Control XAxisPanel(GP1Init dlg)
		{
			return DialogAnswer.AllControls(dlg).OfType<AxisInitPanel>().First(p => p.Text == "X Axis");
		}

		private static void Click(Control c)
		{
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void OK_ReturnsTheConfigWithTheTypedValues()
		{
			GP1Init dlg = NewDialog();
			DialogResult r = Run(dlg, delegate
			{
				Find<TextBox>(dlg, "txtMissionID").Text = "Bridge 4";
				Control x = XAxisPanel(dlg);
				Click(Find<CheckBox>(x, "chkAlertMax"));
				Find<TextBox>(x, "txtAlertMax").Text = "1.5";
				Find<Button>(dlg, "btnOK").PerformClick();
			});

			Assert.Equal(DialogResult.OK, r);
			Assert.Equal("Bridge 4", dlg.config.Notes);
			Assert.True(dlg.config.Measurement_Enable.XAxis_Max);
			Assert.True(dlg.config.Alert_Enable.XAxis_Max);
			Assert.Equal(1.5, dlg.config.XAS_Alert_Max);
			Assert.False(dlg.config.Alert_Enable.XAxis_Min);
		}

		[Fact]
		public void OutOfRangeValue_KeepsOKFromClosing_UntilItsPanelIsSwitchedOff()
		{
			GP1Init dlg = NewDialog();
			bool openAfterOK = false;
			Color marked = Color.Empty;
			DialogResult r = Run(dlg, delegate
			{
				Control x = XAxisPanel(dlg);
				Click(Find<CheckBox>(x, "chkAlertMax"));
				TextBox box = Find<TextBox>(x, "txtAlertMax");
				box.Text = "25";
				Find<Button>(dlg, "btnOK").PerformClick();
				Application.DoEvents();
				openAfterOK = dlg.Visible && dlg.DialogResult == DialogResult.None;
				marked = box.BackColor;

				// Switched off, the X axis panel is not checked, so OK closes.
				Find<CheckedListBox>(dlg, "lstMeasurements").SetItemChecked(0, false);
				Find<Button>(dlg, "btnOK").PerformClick();
			});

			Assert.True(openAfterOK);
			Assert.Equal(Color.Red, marked);
			Assert.Equal(DialogResult.OK, r);
			Assert.False(dlg.config.Measurement_Enable.XAxis_Max);
			Assert.False(dlg.config.Alert_Enable.XAxis_Max);
		}
	}
}
