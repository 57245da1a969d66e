using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Valdevia.Tests
{
	public class ControlsTests
	{
		[Fact]
		public void CheckList_RaisesItemClickedOnAUserClickOnly_AfterTheCheckChanged()
		{
			CheckList ckl = new CheckList();
			ckl.AddItem("X Max (g)", 0);
			ckl.AddItem("Temperature (°C)", 1);
			List<string> seen = new List<string>();
			ckl.ItemClicked += (s, ctx) => seen.Add(ctx + "=" + ckl.GetItem((int)ctx).Checked);

			// The views uncheck items from code (Clear Selection); that must not look like a click.
			ckl.GetItem(1).Checked = true;
			ckl.GetItem(1).Checked = false;
			Assert.Empty(seen);

			// A user's click reaches the check box as OnClick, which toggles it and raises Click.
			MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
			onClick.Invoke(ckl.GetItem(0), new object[] { EventArgs.Empty });
			onClick.Invoke(ckl.GetItem(0), new object[] { EventArgs.Empty });
			Assert.Equal(new[] { "0=True", "0=False" }, seen);
		}

		// Rows from top to bottom in which a pixel of the colour appears.
		private static int RowsSpanned(DataGraph graph, Color c)
		{
			using (Bitmap bmp = new Bitmap(graph.Width, graph.Height))
			{
				graph.DrawToBitmap(bmp, new Rectangle(0, 0, graph.Width, graph.Height));
				int top = -1, bottom = -1;
				for (int y = 0; y < bmp.Height; y++)
					for (int x = 0; x < bmp.Width; x++)
						if (bmp.GetPixel(x, y).ToArgb() == c.ToArgb())
						{
							if (top < 0) top = y;
							bottom = y;
						}
				return top < 0 ? 0 : bottom - top + 1;
			}
		}

		[Fact]
		public void DataGraph_AutoScaleFitsEveryPlot_AndRemovePlotDropsOneByName()
		{
			DataGraph graph = new DataGraph();
			graph.Size = new Size(747, 400);
			double[] wide = new double[50], narrow = new double[50];
			for (int i = 0; i < 50; i++)
			{
				wide[i] = (i % 2 == 0) ? -100 : 100;
				narrow[i] = i % 2;
			}
			// As the views add a plot: time parameters, AddPlot, AutoScale.
			graph.SetPlotTimeParameters(new DateTime(2024, 1, 1), 0.01, "g");
			graph.AddPlot("X", wide, Color.Red);
			graph.AutoScale();
			graph.SetPlotTimeParameters(new DateTime(2024, 1, 1), 0.01, "g");
			graph.AddPlot("Y", narrow, Color.Blue);
			graph.AutoScale();

			// Both plots are within the scale: the 0..1 plot is a thin band of the -100..100 one.
			int wideRows = RowsSpanned(graph, Color.Red);
			int narrowRows = RowsSpanned(graph, Color.Blue);
			Assert.True(wideRows > 200, "wide plot spans " + wideRows);
			Assert.True(narrowRows * 20 < wideRows, "narrow plot spans " + narrowRows);

			graph.RemovePlot("X");
			graph.RemovePlot("not plotted");
			graph.AutoScale();
			Assert.Equal(1, graph.GetPlotCount());
			Assert.Equal(0, RowsSpanned(graph, Color.Red));
			// Rescaled to the remaining plot, which now fills the height.
			Assert.True(RowsSpanned(graph, Color.Blue) > 200);
		}

		[Fact]
		public void ColorList_EveryNewListGivesTheSameSequence()
		{
			// GP1EventView recolours its items from a fresh list and relies on matching colours.
			ColorList a = new ColorList(), b = new ColorList();
			List<Color> first = new List<Color>();
			for (int i = 0; i < 5; i++) first.Add(a.GetNextColor());
			for (int i = 0; i < 5; i++) Assert.Equal(first[i], b.GetNextColor());
			Assert.Equal(5, new HashSet<Color>(first).Count);
		}
	}
}
