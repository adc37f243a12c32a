using System.Windows.Forms;

namespace BriviNo.Controls
{
    /// <summary>
    /// The NumericUpDown that the project's controls derive from.
    /// </summary>
    public class NumericUpDownExt : NumericUpDown
    {
    }
}
