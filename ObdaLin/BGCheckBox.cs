using System.Windows.Forms;

namespace ObdaLin
{
    /// <summary>
    /// A check box whose BackColor marks it, as the measurement panels do with red when no
    /// measurement is selected and with Transparent once one is. A CheckBox already paints a
    /// BackColor that is set, so it needs nothing of its own.
    /// </summary>
    public class BGCheckBox : CheckBox
    {
    }
}
