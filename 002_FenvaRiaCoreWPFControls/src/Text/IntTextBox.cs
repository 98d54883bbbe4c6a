/*
 * Numeric text box for int values that converts between text and int?, with AcceptNull choosing
 * whether a null value shows as blank or as 0.
 */
using System;
using System.Globalization;
using System.Windows;

namespace FenvaRia.Core.WPF.Controls.Text
{
    public class IntTextBox: GenericNumericTextBox<int>
    {
        public static readonly DependencyProperty AcceptNullProperty = DependencyProperty.Register("AcceptNull", typeof (bool), typeof (IntTextBox), new FrameworkPropertyMetadata(false));

        public IntTextBox() : base(false)
        {
        }

        public bool AcceptNull
        {
            get { return (bool) GetValue(AcceptNullProperty); }
            set {
                SetValue(AcceptNullProperty, value);
            }
        }

        protected override string ConvertToText(int? value)
        {
            if (value == null)
            {
                // With AcceptNull off, a null value shows as "0".
                return this.AcceptNull ? String.Empty : "0";
            }
            return value.ToString();
        }

        protected override int? ConvertToTargetType(string text)
        {
            // A lone minus sign, which int.Parse would reject, reads as 0, so the sign can be
            // typed before the digits.
            if (text == NumberFormatInfo.CurrentInfo.NegativeSign)
            {
                return 0;
            }
            // Empty text gives null; other text goes to int.Parse in the current culture, which
            // throws on text that is not an integer.
            return String.IsNullOrEmpty(text) ? (int?)null : int.Parse(text, CultureInfo.CurrentCulture);
        }
    }
}
