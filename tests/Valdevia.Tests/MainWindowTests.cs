using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Valdevia.Tests
{
	/// <summary>
	/// Valdevia's main window: documents, the window's place, Help.
	/// </summary>
	public class MainWindowTests
	{
		// The device's recording downloaded into a new document, saved as file.
		private static void DownloadAndSave(App app, string file)
		{
			// Connect comes first, because Download needs a connected device. The file name is set
			// on the document so that Save writes there without asking.
			app.Connect();
			app.Click("Device", "Download");
			app.Document.DocumentFileName = file;
			app.Click("File", "Save");
		}

		[Fact]
		public void FileNamedOnTheCommandLine_OpensIntoSummaryDataAndEventTabs()
		{
			// Each run uses a unique file name, and the finally block deletes it even when an
			// assert fails.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".snr");
			try
			{
				using (StandIn device = new StandIn())
				{
					Seed.Recording(device);
					using (App app = new App())
					{
						DownloadAndSave(app, file);
					}
				}

				// This App starts outside the StandIn block, so the document comes only from the
				// file given on the command line.
				using (App app = new App(file))
				{
					// Polls for up to 5 until the command-line file has loaded into a document.
					Assert.True(Priv.WaitFor(() => app.Document != null, 5));
					GP1EpochData doc = Assert.IsType<GP1EpochData>(app.Document);
					Assert.Equal(new[] { "Summary", "Data Recorder", "Event Recorder" }, app.Tabs);
					// These are the X_Max values of the recording that Seed.Recording left on the
					// device.
					Assert.Equal(new[] { 1.50, 1.51, 1.52 }, doc.RecordData.Select(r => r.X_Max));
					Assert.Equal("Valdevia - " + Path.GetFileName(file), app.Main.Text);
					Assert.Contains(file, app.Menu("File", "Recent Files").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
					Assert.Empty(app.Popups.Seen);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void FileClose_RemovesTheDocumentAndItsTabs_AskingFirstAboutAnUnsavedChange()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".snr");
			try
			{
				using (StandIn device = new StandIn())
				{
					Seed.Recording(device);
					using (App app = new App())
					{
						DownloadAndSave(app, file);
						// The document was just saved, so Close asks nothing; the empty
						// Popups.Seen confirms this.
						app.Click("File", "Close");
						Assert.Null(app.Document);
						Assert.Empty(app.Tabs);
						Assert.Equal("Valdevia", app.Main.Text);
						Assert.Empty(app.Popups.Seen);

						// Opened again from the list, then a note edited on the Data Recorder tab,
						// where the focus stays.
						app.Click("File", "Recent Files", file);
						TabControl tabs = Priv.Get<TabControl>(app.Main, "tabViewer");
						tabs.SelectedIndex = 1;
						DataGridView grid = Answer.Find<DataGridView>(tabs.SelectedTab, "dgvData");
						Assert.True(Priv.WaitFor(() => grid.Focus() && grid.Focused, 2));
						grid.CurrentCell = grid.Rows[0].Cells["NOTES"];
						Assert.True(grid.BeginEdit(false));
						grid.EditingControl.Text = "checked";
						// EndEdit commits the note, so the document now has an unsaved change.
						Assert.True(grid.EndEdit());
						// Answering Cancel to the save prompt keeps the document and all three
						// tabs open.
						app.Popups.Reply = "Cancel";
						app.Click("File", "Close");
						Assert.Equal(new[] { "Summary", "Data Recorder", "Event Recorder" }, app.Tabs);
						Assert.Equal(file, app.Document.DocumentFileName);
						// Closed while a note on the Event Recorder tab is still being typed.
						tabs.SelectedIndex = 2;
						grid = Answer.Find<DataGridView>(tabs.SelectedTab, "dgvEvent");
						Assert.True(Priv.WaitFor(() => grid.Focus() && grid.Focused, 2));
						grid.CurrentCell = grid.Rows[0].Cells["NOTES"];
						Assert.True(grid.BeginEdit(false));
						// No EndEdit here: the note is still in the editor when Close is clicked,
						// and Close must still see a change and ask.
						grid.EditingControl.Text = "typing";
						app.Popups.Reply = "No";
						app.Click("File", "Close");
						Assert.Null(app.Document);
						Assert.Empty(app.Tabs);
						Assert.True(app.Main.Visible);
						// Each Close on a changed document asked once, so two prompts in all.
						Assert.Equal(new[] { "Would you like to save changes?", "Would you like to save changes?" }, app.Popups.Seen);
					}
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void ClosingTheWindow_RemembersItsPlaceAndSize_ForTheNextStart()
		{
			using (App app = new App())
			{
				app.Main.Location = new Point(40, 30);
				app.Main.Size = new Size(1100, 800);
				// Polls until the new location has taken effect, so that closing saves this place.
				Priv.WaitFor(() => app.Main.Location == new Point(40, 30), 2);
				app.Main.Close();
			}
			// Settings is reached by reflection through frmWare's assembly.
			object settings = typeof(frmWare).Assembly.GetType("Valdevia.Properties.Settings").GetProperty("Default").GetValue(null);
			Assert.Equal(new Point(40, 30), settings.GetType().GetProperty("MainWindowLocation").GetValue(settings));
			// A new App starts with the size and place that the last close stored.
			using (App app = new App())
			{
				Assert.Equal(new Size(1100, 800), app.Main.Size);
				Assert.Equal(new Point(40, 30), app.Main.Location);
			}
		}

		[Fact]
		public void HelpAbout_OpensTheAboutBox()
		{
			using (App app = new App())
			{
				Answer shown;
				// The About box is closed as soon as it appears. Done shows that it was seen.
				using (shown = Answer.When<AboutBox1>(box => { box.Close(); return true; }))
					app.Click("Help", "About");
				Assert.True(shown.Done);
			}
		}
	}
}
