using System;
using System.Linq;
using System.Windows.Forms;

namespace Valdevia.Tests
{
	/// <summary>
	/// Answers the next modal dialog of type T from a timer on the calling thread by pressing the
	/// button with the given text, as a user would.
	/// </summary>
	public sealed class DialogAnswer : IDisposable
	{
		private readonly Timer timer = new Timer();
		public string[] SeenButtons = new string[0];

		public static DialogAnswer Press<T>(string buttonText) where T : Form
		{
			DialogAnswer a = new DialogAnswer();
			a.timer.Interval = 50;
			a.timer.Tick += delegate
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null) return;
				Button[] buttons = AllControls(form).OfType<Button>().ToArray();
				a.SeenButtons = buttons.Select(b => b.Text).ToArray();
				Button btn = buttons.FirstOrDefault(b => b.Text == buttonText);
				if (btn == null) return;
				a.timer.Stop();
				btn.PerformClick();
			};
			a.timer.Start();
			return a;
		}

		public static System.Collections.Generic.IEnumerable<Control> AllControls(Control c)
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
		}
	}
}
