/*
 * Tests ObdaLin's UI helpers on their own. ListValidator combines child validators and reports
 * changes through AlertValidate. MessagePopup returns the button pressed, and MessageDlg lays out
 * its buttons. ReportMaker puts content that is taller than a page onto pages without hanging.
 * Answer handles each modal dialog as it appears.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ObdaLin;
using Xunit;

namespace Valdevia.Tests
{
	public class ObdaLinTests
	{
		/// <summary>
		/// A validator whose result the test sets, and which counts how often it is run.
		/// </summary>
		private class Fixed : ItemValidator
		{
			public bool Result;
			public int Runs;
			public Fixed(bool result) { Result = result; }
			protected override bool ValidateItem() { Runs++; return Result; }
		}

		[Fact]
		public void ListValidator_IsValidOnlyWhenEveryChildIs_AndReportsChanges()
		{
			ListValidator list = new ListValidator();
			// An empty list is valid.
			Assert.True(list.Validate());
			Fixed a = new Fixed(true), b = new Fixed(false);
			list.Add(a);
			list.Add(b);
			// Adding a failing child makes the list invalid before Validate is called on the list.
			Assert.False(list.Valid);
			bool? reported = null;
			list.AlertValidate += (s, v) => reported = v;
			b.Result = true;
			// Validating one child alone updates the list and raises AlertValidate with the new
			// state.
			b.Validate();
			Assert.True(reported);
			Assert.True(list.Valid);
			a.Result = false;
			// Validate runs every child, even after the first failure.
			int runsB = b.Runs;
			Assert.False(list.Validate());
			Assert.Equal(runsB + 1, b.Runs);
		}

		// One case a kind: each lays out its own buttons (Yes, No, Cancel in the test below).
		[Theory]
		[InlineData(MessagePopup.TYPE_OK_CANCEL, "Cancel", DialogResult.Cancel)]
		[InlineData(MessagePopup.TYPE_YES_NO, "No", DialogResult.No)]
		[InlineData(MessagePopup.TYPE_OK, "OK", DialogResult.OK)]
		public void MessagePopup_ReturnsTheButtonPressed(int type, string press, DialogResult expected)
		{
			// Answer presses the named button of the MessageDlg that Show opens. Show returns it
			// as a DialogResult.
			using (Answer.Press<MessageDlg>(press))
				Assert.Equal(expected, MessagePopup.Show(null, "Save changes?", "Valdevia", type));
		}

		[Fact]
		public void MessageDlg_ShowsEveryButtonBelowTheTextInsideTheWindow()
		{
			Rectangle client = Rectangle.Empty, text = Rectangle.Empty;
			Rectangle[] buttons = null;
			using (Answer.When<MessageDlg>(dlg =>
			{
				client = dlg.ClientRectangle;
				text = dlg.Controls.OfType<Label>().Single().Bounds;
				Control row = dlg.Controls.OfType<FlowLayoutPanel>().Single();
				// Button bounds are relative to the FlowLayoutPanel, so the row's Left and Top are
				// added to place them in the dialog's client area.
				buttons = row.Controls.Cast<Control>().Select(b => new Rectangle(row.Left + b.Left, row.Top + b.Top, b.Width, b.Height)).ToArray();
				return Answer.Click(dlg, "No");
			}))
				Assert.Equal(DialogResult.No, MessagePopup.Show(null, "The document has changes.\nWould you like to save changes?", "Valdevia", MessagePopup.TYPE_YES_NO_CANCEL));
			Assert.Equal(3, buttons.Length);
			foreach (Rectangle b in buttons)
			{
				Assert.True(client.Contains(b), b + " outside " + client);
				Assert.False(b.IntersectsWith(text), b + " under the text " + text);
			}
		}

		// A table row, a heading or a key and value taller than the whole body is cut to the body
		// on one page: the table on two pages, the text on a third.
		[Fact]
		public void ReportMaker_PutsARowOrTextTallerThanTheBodyOnOnePage()
		{
			// 100 lines of "line" in a 42 px font are far taller than a page body.
			string tall = string.Join("\n", Enumerable.Repeat("line", 100));
			using (Control owner = new Control())
			using (Font font = new Font("Times", 42, FontStyle.Regular, GraphicsUnit.Pixel))
			{
				ReportMaker rm = new ReportMaker(owner);
				// The report is built on another task, so a report that never ends fails after 20
				// s instead of hanging the test run.
				var build = Task.Run(() =>
				{
					rm.StartReport();
					rm.AddTable(new[] { tall }, new float[] { 2400 }, font, Pens.Black, Brushes.Black, new int[0], new[] { tall }, 0, ReportMaker.BORDER_ALL);
					rm.AddText("Notes", tall, font, Brushes.Black, null, 50, 750, 1600);
					return rm.EndReport(DateTime.UtcNow);
				});
				Assert.True(build.Wait(20000), "the report never ends");
				Assert.Equal(3, build.Result.Count);
			}
		}
	}
}
