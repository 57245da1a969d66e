using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ObdaLin
{
    /// <summary>
    /// A text box for one number. The text is checked when focus leaves the box (or when
    /// ValueValid is read): a number inside the enabled limits becomes Value, anything else
    /// turns the box red. F1 shows its help text, its name, the error and the valid range.
    /// </summary>
    public class ValidTextBox : TextBox
    {
        private double m_Value = 0;
        private double m_ValueMin = 0;
        private double m_ValueMax = 0;
        private bool m_ValueMinEnable = false;
        private bool m_ValueMaxEnable = false;
        private int m_ValuePlaces = 2;
        private bool m_BlankValid = true;
        private string m_HelpText = "";
        private string m_DisplayName = "";
        private string m_Error = "";

        public double Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                Text = m_Value.ToString("F" + m_ValuePlaces);
            }
        }

        public double ValueMin
        {
            get { return m_ValueMin; }
            set { m_ValueMin = value; }
        }

        public double ValueMax
        {
            get { return m_ValueMax; }
            set { m_ValueMax = value; }
        }

        public bool ValueMinEnable
        {
            get { return m_ValueMinEnable; }
            set { m_ValueMinEnable = value; }
        }

        public bool ValueMaxEnable
        {
            get { return m_ValueMaxEnable; }
            set { m_ValueMaxEnable = value; }
        }

        /// <summary>
        /// Decimal places shown; setting it shows the current value again with that many places.
        /// Value itself is not rounded.
        /// </summary>
        public int ValuePlaces
        {
            get { return m_ValuePlaces; }
            set
            {
                m_ValuePlaces = value;
                Text = m_Value.ToString("F" + m_ValuePlaces);
            }
        }

        /// <summary>
        /// Whether an empty box counts as valid (Value then keeps its last number).
        /// </summary>
        public bool BlankValid
        {
            get { return m_BlankValid; }
            set { m_BlankValid = value; }
        }

        /// <summary>
        /// Checks the text now, colours the box and takes a good number as Value.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ValueValid
        {
            get { return CheckText(); }
        }

        /// <summary>
        /// Loads the value, its limits and the help texts in one call.
        /// </summary>
        public void InitValues(double value, bool minEnable, double min, double max, bool maxEnable,
            bool blankValid, string helpText, string displayName)
        {
            m_ValueMinEnable = minEnable;
            m_ValueMin = min;
            m_ValueMax = max;
            m_ValueMaxEnable = maxEnable;
            m_BlankValid = blankValid;
            m_HelpText = helpText;
            m_DisplayName = displayName;
            Value = value;
            CheckText();
        }

        private bool CheckText()
        {
            double v;
            string t = Text.Trim();

            if (t == "")
                m_Error = m_BlankValid ? "" : "A value is required";
            else if (!double.TryParse(t, NumberStyles.Float, CultureInfo.CurrentCulture, out v))
                m_Error = "Not a number";
            else if ((m_ValueMinEnable && v < m_ValueMin) || (m_ValueMaxEnable && v > m_ValueMax))
                m_Error = "Out of range";
            else
            {
                m_Error = "";
                m_Value = v;
            }
            BackColor = m_Error == "" ? SystemColors.Window : Color.Red;
            return m_Error == "";
        }

        private string RangeString()
        {
            string f = "F" + m_ValuePlaces;
            if (m_ValueMinEnable && m_ValueMaxEnable)
                return string.Format("Range: {0} to {1}", m_ValueMin.ToString(f), m_ValueMax.ToString(f));
            if (m_ValueMinEnable)
                return string.Format("Minimum: {0}", m_ValueMin.ToString(f));
            if (m_ValueMaxEnable)
                return string.Format("Maximum: {0}", m_ValueMax.ToString(f));
            return "";
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            // The box is checked before the Validating handlers run, so they see the new state.
            CheckText();
            base.OnValidating(e);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            CheckText();
            HelpPopup.DisplayHelpPopup(this, m_Error, m_HelpText, m_DisplayName, RangeString());
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }
    }
}
