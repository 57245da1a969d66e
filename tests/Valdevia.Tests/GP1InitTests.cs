/*
 * Drives the GP1Init settings dialog as a user would and checks what ends up in its config.
 * NewDialog builds a dialog with its inputs filled in. Run shows it modally and runs a test's
 * steps once it is up. Each test types into the X Axis panel, presses OK, and then reads the
 * result from the dialog's config once ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dormelia;
using Xunit;

namespace Valdevia.Tests
{
	public class GP1InitTests
	{
		/// <summary>
		/// The dialog is given its config, caps, notes and password before it is shown. The X axis
		/// Max measurement is enabled so that the X Axis panel's alert fields take part when OK is
		/// pressed.
		/// </summary>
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
			// The When handler returns true once act has run. ShowDialog blocks until one of act's
			// steps closes the dialog, so act must end with a click that closes it, or the test
			// never returns.
			using (Answer.When<GP1Init>(d => { act(); return true; }))
				return dlg.ShowDialog();
		}

		private static Control XAxisPanel(GP1Init dlg)
		{
			// Finds the panel by its Text among all nested controls; First throws if no panel is
			// titled "X Axis".
			return Answer.AllControls(dlg).OfType<AxisInitPanel>().First(p => p.Text == "X Axis");
		}

		[Fact]
		public void OK_ReturnsTheConfigWithTheTypedValues()
		{
			GP1Init dlg = NewDialog();
			DialogResult r = Run(dlg, delegate
			{
				Answer.Find<TextBox>(dlg, "txtMissionID").Text = "Bridge 4";
				Control x = XAxisPanel(dlg);
				// UserClick ticks the box as a user would, so the panel's own check handlers run
				// and the Max field is switched on before its text is set.
				Answer.UserClick(Answer.Find<CheckBox>(x, "chkAlertMax"));
				Answer.Find<TextBox>(x, "txtAlertMax").Text = "1.5";
				// OK closes the dialog here because 1.5 is accepted. ShowDialog then returns OK to
				// r.
				Answer.Find<Button>(dlg, "btnOK").PerformClick();
			});

			Assert.Equal(DialogResult.OK, r);
			Assert.Equal("Bridge 4", dlg.config.Notes);
			Assert.True(dlg.config.Measurement_Enable.XAxis_Max);
			Assert.True(dlg.config.Alert_Enable.XAxis_Max);
			Assert.Equal(1.5, dlg.config.XAS_Alert_Max);
			// Only the Max alert was ticked, so the Min alert of the same axis stays off.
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
				Answer.UserClick(Answer.Find<CheckBox>(x, "chkAlertMax"));
				TextBox box = Answer.Find<TextBox>(x, "txtAlertMax");
				// The value 25 is rejected when OK is pressed, unlike the 1.5 in the test above.
				box.Text = "25";
				Answer.Find<Button>(dlg, "btnOK").PerformClick();
				// Pending window messages are handled before checking, so a close that OK had
				// queued would already have taken effect.
				Application.DoEvents();
				openAfterOK = dlg.Visible && dlg.DialogResult == DialogResult.None;
				marked = box.BackColor;

				// Switched off, the X axis panel is not checked, so OK closes.
				Answer.Find<CheckedListBox>(dlg, "lstMeasurements").SetItemChecked(0, false);
				// With item 0 unchecked, the same 25 no longer blocks OK. The asserts below show
				// that item 0 drives the X axis Max measurement, and that its alert is cleared
				// too.
				Answer.Find<Button>(dlg, "btnOK").PerformClick();
			});

			Assert.True(openAfterOK);
			Assert.Equal(Color.Red, marked);
			Assert.Equal(DialogResult.OK, r);
			Assert.False(dlg.config.Measurement_Enable.XAxis_Max);
			Assert.False(dlg.config.Alert_Enable.XAxis_Max);
		}
	}
}
