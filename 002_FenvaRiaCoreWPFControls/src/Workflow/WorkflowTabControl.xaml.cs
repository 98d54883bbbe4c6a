/*
 * Wraps an inner tab control and exposes its items, plus the brushes for tab backgrounds and
 * headers, as dependency properties that can be set or bound. The constructor points Items at the
 * inner control's collection. Tabs given as XAML content, through ContentProperty, therefore land
 * in PART_TabControl.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace FenvaRia.Core.WPF.Controls.Workflow
{
    [ContentProperty("Items")]
    public partial class WorkflowTabControl
    {
        /// <summary>
        /// Registered under the name "Items" to match the wrapper property; it holds the inner
        /// control's collection rather than one of its own.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("Items", typeof (ItemCollection), typeof (WorkflowTabControl), new PropertyMetadata());
        /// <summary>
        /// Brush defaults: selected and enabled tabs white, disabled tabs light gray, headers black
        /// when enabled and dark gray when disabled.
        /// </summary>
        public static readonly DependencyProperty TabBackgroundSelectedBrushProperty = DependencyProperty.Register("TabBackgroundSelectedBrush", typeof (Brush), typeof (WorkflowTabControl), new PropertyMetadata(Brushes.White));
        public static readonly DependencyProperty TabBackgroundDisabledBrushProperty = DependencyProperty.Register("TabBackgroundDisabledBrush", typeof (Brush), typeof (WorkflowTabControl), new PropertyMetadata(Brushes.LightGray));
        public static readonly DependencyProperty TabBackgroundEnabledBrushProperty = DependencyProperty.Register("TabBackgroundEnabledBrush", typeof (Brush), typeof (WorkflowTabControl), new PropertyMetadata(Brushes.White));
        /// <summary>
        /// No default, so the mouse-over brush is null until set.
        /// </summary>
        public static readonly DependencyProperty TabBackgroundMouseOverBrushProperty = DependencyProperty.Register("TabBackgroundMouseOverBrush", typeof (Brush), typeof (WorkflowTabControl), new PropertyMetadata(null));
        public static readonly DependencyProperty TabHeaderEnabledBrushProperty = DependencyProperty.Register("TabHeaderEnabledBrush", typeof (Brush), typeof (WorkflowTabControl), new PropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty TabHeaderDisabledBrushProperty = DependencyProperty.Register("TabHeaderDisabledBrush", typeof (Brush), typeof (WorkflowTabControl), new PropertyMetadata(Brushes.DarkGray));

        public WorkflowTabControl()
        {
            // Must come first, since PART_TabControl exists only after the XAML is loaded.
            InitializeComponent();
            // Both now refer to the same collection; assigning another collection later leaves the
            // inner control showing its own items.
            this.Items = this.PART_TabControl.Items;
        }

        /// <summary>
        /// Adding or removing items here changes the tabs shown, as long as it still holds the
        /// inner control's collection.
        /// </summary>
        public ItemCollection Items
        {
            get { return (ItemCollection) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Brush TabBackgroundSelectedBrush
        {
            get { return (Brush) GetValue(TabBackgroundSelectedBrushProperty); }
            set { SetValue(TabBackgroundSelectedBrushProperty, value); }
        }

        public Brush TabBackgroundDisabledBrush
        {
            get { return (Brush) GetValue(TabBackgroundDisabledBrushProperty); }
            set { SetValue(TabBackgroundDisabledBrushProperty, value); }
        }

        public Brush TabBackgroundEnabledBrush
        {
            get { return (Brush) GetValue(TabBackgroundEnabledBrushProperty); }
            set { SetValue(TabBackgroundEnabledBrushProperty, value); }
        }

        public Brush TabBackgroundMouseOverBrush
        {
            get { return (Brush) GetValue(TabBackgroundMouseOverBrushProperty); }
            set { SetValue(TabBackgroundMouseOverBrushProperty, value); }
        }

        public Brush TabHeaderEnabledBrush
        {
            get { return (Brush) GetValue(TabHeaderEnabledBrushProperty); }
            set { SetValue(TabHeaderEnabledBrushProperty, value); }
        }

        public Brush TabHeaderDisabledBrush
        {
            get { return (Brush) GetValue(TabHeaderDisabledBrushProperty); }
            set { SetValue(TabHeaderDisabledBrushProperty, value); }
        }
    }
}
