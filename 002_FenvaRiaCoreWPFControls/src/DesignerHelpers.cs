using System.ComponentModel;
using System.Windows;

namespace FenvaRia.Core.WPF.Controls
{
    public static class DesignerHelpers
    {
        /// <summary>
        /// True inside a XAML designer, false at run time.
        /// </summary>
        public static bool IsDesignTime()
        {
            return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
        }
    }
}
