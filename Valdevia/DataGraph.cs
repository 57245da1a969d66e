/*
 * Draws the named series as lines over a five-division grid. The x axis counts samples from 0 to
 * xMax, and each grid label turns its sample position into a date and time using the start time
 * and seconds per sample. Every setter stores its values and calls Invalidate, so OnPaint redraws
 * from the shared fields. The axis ranges change only through AutoScale, not when series are added
 * or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Valdevia
{
    /// <summary>
    /// Line graph of named series against time. Sample n of every series is drawn at
    /// start + n * secondsPerSample (SetPlotTimeParameters); the y axis carries the unit label.
    /// AutoScale fits both axes to the series shown.
    /// </summary>
    public class DataGraph : UserControl
    {
        private class Plot
        {
            public double[] Data;
            public Color Color;
        }

        /// <summary>
        /// Keyed by series name, so AddPlot with an existing name replaces that series; the arrays
        /// are held by reference and read again at each repaint.
        /// </summary>
        private Dictionary<string, Plot> plots = new Dictionary<string, Plot>();
        private DateTime startTime = DateTime.Now;
        private double secondsPerSample = 1.0;
        private string units = "";
        /// <summary>
        /// The x range is in samples from 0 and the y range in data units; until AutoScale runs
        /// they form a 0 to 1 square.
        /// </summary>
        private double xMax = 1.0;
        private double yMin = 0.0;
        private double yMax = 1.0;
        private bool showTrigger = false;
        private double triggerPos = 0.0;

        private const int Divisions = 5;

        public DataGraph()
        {
            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public void SetPlotTimeParameters(DateTime start, double secondsPerSample, string units)
        {
            startTime = start;
            this.secondsPerSample = secondsPerSample;
            this.units = units;
            Invalidate();
        }

        /// <summary>
        /// Adds a series under its name; a series of the same name is replaced.
        /// </summary>
        public void AddPlot(string name, double[] data, Color color)
        {
            Plot p = new Plot();
            p.Data = data;
            p.Color = color;
            plots[name] = p;
            Invalidate();
        }

        public void RemovePlot(string name)
        {
            plots.Remove(name);
            Invalidate();
        }

        public int GetPlotCount()
        {
            return plots.Count;
        }

        public void ClearPlots()
        {
            plots.Clear();
            Invalidate();
        }

        /// <summary>
        /// Fits the x axis to the longest series and the y axis to the lowest and highest value
        /// of all series, with a small margin. With no series the axes stay as they were.
        /// </summary>
        public void AutoScale()
        {
            if (plots.Count == 0)
                return;

            // These start past any real value, so the first sample sets both; series with no
            // samples leave them as they are.
            double lo = double.MaxValue, hi = double.MinValue;
            int len = 0;
            foreach (Plot p in plots.Values)
            {
                foreach (double v in p.Data)
                {
                    lo = Math.Min(lo, v);
                    hi = Math.Max(hi, v);
                }
                len = Math.Max(len, p.Data.Length);
            }
            // Every series is empty, so the axes are left unchanged.
            if (len == 0)
                return;
            // A flat series would give a zero y span, and Y would divide by it. Example: all
            // values 3 give lo 2, hi 4, margin 0.1 and an axis from 1.9 to 4.1.
            if (hi == lo)
            {
                lo -= 1.0;
                hi += 1.0;
            }
            double margin = (hi - lo) * 0.05;
            yMin = lo - margin;
            yMax = hi + margin;
            // The last sample index is len - 1, kept at least 1 so X never divides by zero when a
            // series has a single sample.
            xMax = Math.Max(len - 1, 1);
            Invalidate();
        }

        /// <summary>
        /// Shows or hides a vertical marker at the given sample position.
        /// </summary>
        public void SetTriggerMarker(bool show, double samplePos)
        {
            showTrigger = show;
            triggerPos = samplePos;
            Invalidate();
        }

        private Rectangle PlotArea()
        {
            // Leaves 70 px on the left for the value labels, 20 on top, 50 on the right and 40 at
            // the bottom for the two-line time labels.
            return new Rectangle(70, 20, Math.Max(ClientSize.Width - 120, 1), Math.Max(ClientSize.Height - 60, 1));
        }

        private float X(Rectangle area, double sample)
        {
            // Example: with area.Left 70, width 400 and xMax 99, sample 99 lands at 470 on the
            // right edge.
            return (float)(area.Left + sample * area.Width / xMax);
        }

        private float Y(Rectangle area, double value)
        {
            return (float)(area.Bottom - (value - yMin) * area.Height / (yMax - yMin));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle area = PlotArea();
            // With less than a second per sample, the time labels also show hundredths of a
            // second.
            string timeFormat = (secondsPerSample < 1.0) ? "HH:mm:ss.ff" : "HH:mm:ss";

            using (Pen grid = new Pen(Color.LightGray))
            using (Brush text = new SolidBrush(ForeColor))
            {
                StringFormat right = new StringFormat();
                right.Alignment = StringAlignment.Far;
                right.LineAlignment = StringAlignment.Center;
                StringFormat centre = new StringFormat();
                centre.Alignment = StringAlignment.Center;

                for (int i = 0; i <= Divisions; i++)
                {
                    double v = yMin + i * (yMax - yMin) / Divisions;
                    float y = Y(area, v);
                    g.DrawLine(grid, area.Left, y, area.Right, y);
                    g.DrawString(v.ToString("0.###"), Font, text, area.Left - 4, y, right);

                    double s = i * xMax / Divisions;
                    float x = X(area, s);
                    g.DrawLine(grid, x, area.Top, x, area.Bottom);
                    DateTime t = startTime.AddSeconds(s * secondsPerSample);
                    g.DrawString(t.ToString("MM/dd/yyyy") + "\n" + t.ToString(timeFormat), Font, text, x, area.Bottom + 4, centre);
                }
                g.DrawString(units, Font, text, 4, 4);
            }
            g.DrawRectangle(Pens.Black, area);

            // Clipping keeps anything outside the axis ranges inside the frame, such as series
            // added after AutoScale.
            g.SetClip(area);
            foreach (Plot p in plots.Values)
            {
                // Each value is placed by its index, so every series starts at the left edge
                // whatever its length.
                PointF[] pts = p.Data.Select((v, i) => new PointF(X(area, i), Y(area, v))).ToArray();
                using (Pen pen = new Pen(p.Color))
                {
                    // DrawLines needs at least two points, so a one-sample series is drawn as a
                    // small square.
                    if (pts.Length > 1)
                        g.DrawLines(pen, pts);
                    else if (pts.Length == 1)
                        g.DrawRectangle(pen, pts[0].X - 1, pts[0].Y - 1, 2, 2);
                }
            }
            // triggerPos is in samples like the data; outside 0 to xMax, the clip hides it.
            if (showTrigger)
            {
                using (Pen marker = new Pen(Color.Black))
                {
                    marker.DashStyle = DashStyle.Dash;
                    float x = X(area, triggerPos);
                    g.DrawLine(marker, x, area.Top, x, area.Bottom);
                }
            }
            g.ResetClip();
        }
    }
}
