/*
 * Numeric text box for double values, passing true to its generic base.
 */
using System.Windows;

namespace FenvaRia.Core.WPF.Controls.Text
{
    public class DoubleTextBox : GenericNumericTextBox<double>
    {
        public DoubleTextBox() : base(true)
        {
        }
    }
}
