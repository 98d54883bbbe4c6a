/*
 * Holds the tag items shown by TagControl and the command that adds a typed name as a new, already
 * checked item. The command is enabled only for a non-blank name that no existing tag matches,
 * ignoring case.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using FenvaRia.Core.WPF.Commands;
using FenvaRia.Core.WPF.ViewModels;

namespace FenvaRia.Core.WPF.Controls.Tagging
{
    class TagControlViewModel : NotifyPropertyChanged
    {
        private string mNewTagName;
        public TagControlViewModel()
        {
            Tags = new ObservableCollection<CheckableItemViewModel>();
            AddTagCommand = new RelayCommand(OnAddTagCommandExecute, OnAddTagCommandCanExecute);
            // Sorts only the default view by Text, so the bound list shows tags alphabetically
            // while Tags keeps insertion order.
            CollectionViewSource.GetDefaultView(Tags).SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
        }

        public ObservableCollection<CheckableItemViewModel> Tags { get; }

        public ICommand AddTagCommand { get; }

        public string NewTagName
        {
            get {
                return mNewTagName;
            }
            set {
                SetProperty(ref mNewTagName, value);
            }
        }

        private void OnAddTagCommandExecute(object parameter)
        {
            // The name is trimmed before adding, matching the trimmed comparison in the
            // can-execute check.
            this.Tags.Add(new CheckableItemViewModel { Text = mNewTagName.Trim(), IsChecked = true });
            this.NewTagName = String.Empty;
        }

        private bool OnAddTagCommandCanExecute(object parameter)
        {
            // Example: with "Red" present, " red " trims to "red" and matches ignoring case, so
            // the command stays disabled.
            return !String.IsNullOrWhiteSpace(mNewTagName) && !Tags.Any(c => c.Text.Equals(mNewTagName.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
