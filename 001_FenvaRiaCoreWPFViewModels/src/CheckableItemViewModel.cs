namespace FenvaRia.Core.WPF.ViewModels
{
    /// <summary>
    /// An item with a text and a check mark, both raising PropertyChanged so that bound check
    /// boxes follow changes made from code.
    /// </summary>
    public class CheckableItemViewModel : NotifyPropertyChanged
    {
        private string mText;
        private bool mIsChecked;

        public string Text
        {
            get {
                return mText;
            }
            set {
                SetProperty(ref mText, value);
            }
        }

        public bool IsChecked
        {
            get {
                return mIsChecked;
            }
            set {
                SetProperty(ref mIsChecked, value);
            }
        }
    }
}
