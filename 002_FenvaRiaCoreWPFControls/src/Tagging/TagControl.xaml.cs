/*
 * Lets the user pick tags from a list in a popup, optionally adding new ones, and exposes the
 * choice as the SelectedTags string array. The change callbacks of Tags and SelectedTags copy both
 * into the view model's checkable items. Closing the popup writes the checked texts back to
 * SelectedTags. In design mode no view model is created and both callbacks return early.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using FenvaRia.Core.WPF.ViewModels;

namespace FenvaRia.Core.WPF.Controls.Tagging
{
    [ContentProperty("SelectedTags")]
    public partial class TagControl
    {
        /// <summary>
        /// Only Tags and SelectedTags have change callbacks, which rebuild or recheck the view
        /// model's items.
        /// </summary>
        public static readonly DependencyProperty IsCreateTagEnabledProperty = DependencyProperty.Register("IsCreateTagEnabled", typeof(bool), typeof(TagControl), new PropertyMetadata(false));
        public static readonly DependencyProperty TagsProperty = DependencyProperty.Register("Tags", typeof(string[]), typeof(TagControl), new PropertyMetadata(null, OnTagsChanged));
        public static readonly DependencyProperty SelectedTagsProperty = DependencyProperty.Register("SelectedTags", typeof(string[]), typeof(TagControl), new PropertyMetadata(null, OnSelectedTagsChanged));
        public static readonly DependencyProperty NewTagMaxLengthProperty = DependencyProperty.Register("NewTagMaxLength", typeof(int), typeof(TagControl), new PropertyMetadata(30));
        private readonly TagControlViewModel mViewModel;
        /// <summary>
        /// True only while OnPopupClosed writes SelectedTags, so OnSelectedTagsChanged does not
        /// sync that value back into the items it was read from.
        /// </summary>
        private bool mIsPopupClosing;

        public TagControl()
        {
            InitializeComponent();
            if (!DesignerHelpers.IsDesignTime())
            {
                // Created only at run time; at design time mViewModel stays null, so the callbacks
                // must return before using it.
                this.mViewModel = new TagControlViewModel();
                this.LayoutRoot.DataContext = this.mViewModel;
            }
        }

        public int NewTagMaxLength
        {
            get {
                return (int)GetValue(NewTagMaxLengthProperty);
            }
            set {
                SetValue(NewTagMaxLengthProperty, value);
            }
        }

        public string[] SelectedTags
        {
            get {
                return (string[]) GetValue(SelectedTagsProperty);
            } set {
                SetValue(SelectedTagsProperty, value);
            }
        }

        public string[] Tags
        {
            get {
                return (string[]) GetValue(TagsProperty);
            } set {
                SetValue(TagsProperty, value);
            }
        }

        public bool IsCreateTagEnabled
        {
            get {
                return (bool) GetValue(IsCreateTagEnabledProperty);
            }
            set {
                SetValue(IsCreateTagEnabledProperty, value);
            }
        }

        private static void OnTagsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerHelpers.IsDesignTime())
            {
                return;
            }
            var control = (TagControl)d;
            var tags = e.NewValue as string[];

            TagControlViewModel viewModel = control.mViewModel;
            // Replaces all items, so checks made in an open popup are lost; a null array leaves
            // the list empty.
            viewModel.Tags.Clear();

            if (tags == null)
            {
                return;
            }

            foreach (string tag in tags)
            {
                // The checked state comes from the current SelectedTags with exact, case-sensitive
                // matching; if SelectedTags is null, every item starts unchecked.
                var item = new CheckableItemViewModel
                {
                    Text = tag,
                    IsChecked = control.SelectedTags?.Contains(tag) ?? false
                };
                viewModel.Tags.Add(item);
            }
        }

        private static void OnSelectedTagsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerHelpers.IsDesignTime())
            {
                return;
            }
            var control = (TagControl)d;
            var selectedTags = (string[])e.NewValue;

            TagControlViewModel viewModel = control.mViewModel;

            if (control.mIsPopupClosing)
            {
                return;
            }

            // If SelectedTags arrives before Tags, the selected names are added as items so they
            // can show; a later Tags change replaces them.
            if (!viewModel.Tags.Any() && (selectedTags != null && selectedTags.Length != 0))
            {
                foreach (string selectedTag in selectedTags)
                {
                    viewModel.Tags.Add(new CheckableItemViewModel
                    {
                        Text = selectedTag
                    });
                }
            }

            foreach (CheckableItemViewModel tag in viewModel.Tags)
            {
                // A null selection unchecks every item.
                tag.IsChecked = selectedTags != null && selectedTags.Contains(tag.Text);
            }
        }

        private void OnChangeTagsClick(object sender, RoutedEventArgs e)
        {
            this.Popup.IsOpen = true;
            this.txtNewTag.Focus();
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            this.mIsPopupClosing = true;
            // Always assigns a new array, so the change callback and bindings fire even when the
            // same tags stay checked.
            this.SelectedTags = this.mViewModel.Tags.Where(c => c.IsChecked).Select(c => c.Text).ToArray();
            this.mIsPopupClosing = false;
        }

        private void OnResetSelectionClick(object sender, RoutedEventArgs e)
        {
            // Only unchecks the items; SelectedTags changes when the popup closes.
            foreach (CheckableItemViewModel tag in this.mViewModel.Tags)
            {
                tag.IsChecked = false;
            }
        }
    }
}
