using System.Windows.Forms;

namespace ObdaLin
{
    /// <summary>
    /// The record and event grids of the data views. They use only what DataGridView offers.
    /// </summary>
    public class DataGridViewNew : DataGridView
    {
    }
}
