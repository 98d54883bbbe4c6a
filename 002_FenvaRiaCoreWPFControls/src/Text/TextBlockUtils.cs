/*
 * Lets a TextBlock opt into an automatic tooltip through an attached bool. Turning it on sets
 * character-ellipsis trimming and shows the full text as a tooltip only while the text is wider
 * than the block. The check runs when the property turns on and again on every mouse enter;
 * turning it off only detaches the handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenvaRia.Core.WPF.Controls.Text
{
    public static class TextBlockUtils
    {
        public static readonly DependencyProperty AutoTooltipProperty =
            DependencyProperty.RegisterAttached("AutoTooltip", typeof(bool), typeof(TextBlockUtils), new PropertyMetadata(false, OnAutoTooltipPropertyChanged));

        public static bool GetAutoTooltip(DependencyObject obj)
        {
            // A null object reads as false.
            return obj != null && (bool)obj.GetValue(AutoTooltipProperty);
        }

        public static void SetAutoTooltip(DependencyObject obj, bool value)
        {
            obj?.SetValue(AutoTooltipProperty, value);
        }

        private static void OnAutoTooltipPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is ignored on anything other than a TextBlock.
            if (!(d is TextBlock textBlock))
                return;

            if (e.NewValue.Equals(true))
            {
                textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                ComputeAutoTooltip(textBlock);
                textBlock.MouseEnter += TextBlockMouseEnter;
            }
            else
            {
                textBlock.MouseEnter -= TextBlockMouseEnter;
            }
        }

        private static void TextBlockMouseEnter(object sender, MouseEventArgs e)
        {
            ComputeAutoTooltip(sender as TextBlock);
        }

        private static void ComputeAutoTooltip(TextBlock textBlock)
        {
            // Measuring with unlimited space makes DesiredSize the untrimmed text width, which is
            // then compared with the rendered width.
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            ToolTipService.SetToolTip(textBlock, textBlock.ActualWidth < textBlock.DesiredSize.Width ? textBlock.Text : null);
        }
    }
}
