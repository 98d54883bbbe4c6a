using System;
using System.Globalization;
using System.Numerics;
using System.Windows;

namespace FenvaRia.Core.WPF.Controls.Text
{
    /// <summary>
    /// Numeric text box that edits a nullable number of type T through its Value property.
    /// </summary>
    public abstract class GenericNumericTextBox<T> : NumericTextBox where T : struct, INumber<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof (T?), typeof (GenericNumericTextBox<T>), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Empty text is always accepted, since it stands for a null value.
        /// </summary>
        protected GenericNumericTextBox(bool acceptDecimals) : base(acceptDecimals, true)
        {
        }

        public T? Value
        {
            get { return (T?) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A value set from outside shows in the text; a value set by typing leaves the text as
            // typed.
            var textBox = (GenericNumericTextBox<T>)d;
            if (!textBox.IsTargetToSourceChange)
            {
                textBox.UpdateText();
            }
        }

        protected virtual string ConvertToText(T? value)
        {
            return value == null ? String.Empty : value.Value.ToString(null, CultureInfo.CurrentCulture);
        }

        protected virtual T? ConvertToTargetType(string text)
        {
            // A lone negative sign is a valid partial entry while typing, so it maps to 0.
            if (text == NumberFormatInfo.CurrentInfo.NegativeSign)
            {
                return T.Zero;
            }
            return String.IsNullOrEmpty(text) ? (T?)null : T.Parse(text, CultureInfo.CurrentCulture);
        }

        protected override bool ValidateValue(string text)
        {
            return text != null && TryConvert(text, out _);
        }

        protected override void UpdateValue()
        {
            // Text that does not convert, such as a lone separator, leaves Value as it was.
            if (TryConvert(Text, out T? value))
            {
                Value = value;
            }
        }

        protected override void UpdateText()
        {
            Text = ConvertToText(Value);
        }

        private bool TryConvert(string text, out T? value)
        {
            try
            {
                value = ConvertToTargetType(text);
                return true;
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            value = null;
            return false;
        }
    }
}
