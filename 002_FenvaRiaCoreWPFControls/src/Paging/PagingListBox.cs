/*
 * Shows a list one page at a time: PagingListBox holds the view model, and the view model asks the
 * control's RetrieveData subscribers for each page on a worker thread. A load clears Items and
 * sets IsBusy. It then raises RetrieveData with a zero-based page index. The handler sends items
 * back through PushItem, which adds each one on the UI thread, and through SetTotalCount, which
 * sets PagesTotal. When the handler returns, a continuation on the UI thread clears IsBusy and
 * re-asks the navigation commands. While IsBusy is set, page changes and refreshes are dropped, so
 * only one load runs at a time.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenvaRia.Core.WPF.Commands;
using FenvaRia.Core.WPF.ViewModels;

namespace FenvaRia.Core.WPF.Controls.Paging
{
    /// <summary>
    /// A list that shows one page of items at a time; the items of each page come from the
    /// caller's RetrieveData handler, which runs on a worker thread.
    /// </summary>
    public partial class PagingListBox : IPagingControl
    {
        /// <summary>
        /// Owns the page state; the control passes CountPerPage to it and raises RetrieveData for
        /// it.
        /// </summary>
        private readonly PagingListBoxViewModel mViewModel;

        public PagingListBox()
        {
            InitializeComponent();
            this.mViewModel = new PagingListBoxViewModel(this);
            this.LayoutRoot.DataContext = this.mViewModel;
            // The first page is requested on the UI thread, where the view model captures the
            // scheduler that clears IsBusy after the load.
            this.Loaded += (o, e) => this.mViewModel.RefreshData();
        }

        /// <summary>
        /// Raised on a worker thread, not the UI thread; the args' PushItem and SetTotalCount carry
        /// results back to the view model.
        /// </summary>
        public event EventHandler<RetrieveDataEventArgs> RetrieveData;

        /// <summary>
        /// Subscriptions go straight to the inner list box, so the sender seen by handlers is
        /// PART_ListBox, not this control.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { this.PART_ListBox.SelectionChanged += value; }
            remove { this.PART_ListBox.SelectionChanged -= value; }
        }

        /// <summary>
        /// The inner list box's live collection; Items is cleared on each load, which also drops
        /// the selection when the page changes.
        /// </summary>
        public IList SelectedItems
        {
            get { return this.PART_ListBox.SelectedItems; }
        }

        public int CountPerPage
        {
            get { return this.mViewModel.CountPerPage; }
            set
            {
                // While a load is running, RefreshData returns early, so the new count takes
                // effect only on the next load.
                this.mViewModel.CountPerPage = value;
                // Before the control is loaded, the first load picks the count up.
                if (this.IsLoaded)
                {
                    this.mViewModel.RefreshData();
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread; with no subscribers nothing is pushed, so the page stays
        /// empty and PagesTotal keeps its value.
        /// </summary>
        public void RaiseRetrieveData(int page, int count, IRetrieveDataCallback callback)
        {
            this.RetrieveData?.Invoke(this, new RetrieveDataEventArgs(callback) { Page = page, Count = count });
        }
    }

    /// <summary>
    /// Keeps the current page, the totals and the busy flag, and receives the handler's data
    /// through IRetrieveDataCallback.
    /// </summary>
    class PagingListBoxViewModel: NotifyPropertyChanged, IRetrieveDataCallback
    {
        /// <summary>
        /// Pages are one-based here; RequestAndWaitForData subtracts one before passing the index
        /// to RetrieveData.
        /// </summary>
        private const int mFirstPageIndex = 1;
        /// <summary>
        /// PagesTotal starts at 1, so page 1 is valid before any SetTotalCount call.
        /// </summary>
        private const int mTotalPagesInitial = 1;

        private readonly IPagingControl mParent;
        /// <summary>
        /// Starts at 0, and RequestAndWaitForData skips any count below 1, so nothing loads until
        /// CountPerPage is set to a positive value.
        /// </summary>
        private int mCountPerPage;
        private int mCountTotal;
        private bool mIsBusy;
        private int mPage;
        private int mPagesTotal;

        public PagingListBoxViewModel(IPagingControl parent)
        {
            this.mParent = parent;
            this.mPage = mFirstPageIndex;
            this.mPagesTotal = mTotalPagesInitial;
            this.Items = new ObservableCollection<object>();
            this.GoToPreviousPageCommand = new RelayCommand(this.OnGoToPreviousPageCommandExecute, this.OnCanGoToPreviousPageCommandExecute);
            this.GoToNextPageCommand = new RelayCommand(this.OnGoToNextPageCommandExecute, this.OnCanGoToNextPageCommandExecute);
            this.GoToFirstPageCommand = new RelayCommand(this.OnGoToFirstPageCommandExecute, this.OnCanGoToFirstPageCommandExecute);
            this.GoToLastPageCommand = new RelayCommand(this.OnGoToLastPageCommandExecute, this.OnCanGoToLastPageCommandExecute);
        }                 

        public ObservableCollection<object> Items { get; }

        public ICommand GoToPreviousPageCommand { get; }

        public ICommand GoToNextPageCommand { get; }

        public ICommand GoToFirstPageCommand { get; }

        public ICommand GoToLastPageCommand { get; }

        public int Page
        {
            get
            {
                return this.mPage;
            }
            set
            {
                // Ignored while busy. Otherwise the value is clamped into 1..PagesTotal, and a
                // load starts only if the clamped page differs. Example: with PagesTotal 3,
                // setting 7 gives 3 and setting 0 gives 1; if the page is already 3, setting 7
                // does nothing.
                if (this.mIsBusy)
                {
                    return;
                }
                int clampedPage = value;
                if (value > this.mPagesTotal)
                {
                    clampedPage = this.mPagesTotal;
                }
                // This check comes after the upper bound, so when PagesTotal is 0 the page still
                // ends at 1.
                if (clampedPage < mFirstPageIndex)
                {
                    clampedPage = mFirstPageIndex;
                }
                if (clampedPage != this.mPage)
                {
                    SetProperty(ref this.mPage, clampedPage);
                    this.RefreshData();
                }

            }
        }

        public int PagesTotal
        {
            get
            {
                return this.mPagesTotal;
            }
            set
            {
                SetProperty(ref this.mPagesTotal, value);
            }
        }

        public int CountPerPage
        {
            get { return this.mCountPerPage; }
            set
            {
                SetProperty(ref this.mCountPerPage, value);
            }
        }

        public int CountTotal
        {
            get
            {
                return this.mCountTotal;
            }
            set
            {
                SetProperty(ref this.mCountTotal, value);
            }
        }

        public bool IsBusy
        {
            get
            {
                return this.mIsBusy;
            }
            set
            {
                SetProperty(ref this.mIsBusy, value);
            }
        }

        void IRetrieveDataCallback.PushItem(object item)  // This is executed from a separate thread, so we need to Dispatch on the UI thread to avoid getting a "The calling thread cannot access this object because a different thread owns it"
        {
            // Invoke blocks the worker until the add is done, so items appear in the order the
            // handler pushes them.
            this.mParent.Dispatcher.Invoke(() => this.Items.Add(item));
        }

        void IRetrieveDataCallback.SetTotalCount(int totalCount)
        {
            this.CountTotal = totalCount;
            // Example: 23 items at 10 per page gives 2.3, rounded up to 3 pages. 0 items gives 0
            // pages, which leaves next and last disabled.
            this.PagesTotal = (int)Math.Ceiling((double)totalCount / this.mCountPerPage);
        }

        /// <summary>
        /// Previous and first share this test, as do next and last below; all four are off during a
        /// load.
        /// </summary>
        private bool OnCanGoToPreviousPageCommandExecute(object obj)
        {
            return !this.mIsBusy && this.mPage > mFirstPageIndex;
        }

        private void OnGoToPreviousPageCommandExecute(object obj)
        {
            this.Page--;
        }

        private bool OnCanGoToNextPageCommandExecute(object obj)
        {
            return !this.mIsBusy && this.mPage < this.mPagesTotal;
        }

        private void OnGoToNextPageCommandExecute(object obj)
        {
            this.Page++;
        }

        private bool OnCanGoToFirstPageCommandExecute(object obj)
        {
            return !this.mIsBusy && this.mPage > mFirstPageIndex;
        }

        private void OnGoToFirstPageCommandExecute(object obj)
        {
            this.Page = mFirstPageIndex;
        }

        private bool OnCanGoToLastPageCommandExecute(object obj)
        {
            return !this.mIsBusy && this.mPage < this.mPagesTotal;
        }

        private void OnGoToLastPageCommandExecute(object obj)
        {
            this.Page = this.mPagesTotal;
        }

        /// <summary>
        /// Starts the load and returns at once; the continuation below ends it.
        /// </summary>
        private void RequestAndWaitForData(int page, int count)
        {
            if (page < mFirstPageIndex || count < 1)
            {
                return;
            }
            // Set first, so the Page setter, RefreshData and the commands turn away new requests
            // until the continuation clears it.
            this.IsBusy = true;
            this.mPage = page; //Note that we're not calling the property got this.Page, because that would result in this.RefreshData() being called and we don't want this now. We just want to make sure the page number has been set, before the RetrieveData occurs.
            this.RaisePropertyChanged("Page");

            // Cleared before the worker starts, so PushItem adds only items of the new page.
            this.Items.Clear();

            // Must run on the UI thread, so the continuation, which sets IsBusy and touches
            // commands, runs there as well.
            TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // The handler sees a zero-based page: page 1 is raised as 0.
            Task.Factory.StartNew(() => this.mParent.RaiseRetrieveData(page - 1, count, this)).ContinueWith((t) =>
            {
                this.IsBusy = false;
                this.RaisePropertyChanged("Page");
                // The commands' CanExecute depends on IsBusy and PagesTotal, which changed outside
                // any input event, so WPF is told to ask them again.
                CommandManager.InvalidateRequerySuggested();
                // A handler that threw is rethrown on the UI thread, where the application's
                // unhandled exception handling reports it.
                if (t.IsFaulted)
                    this.mParent.Dispatcher.BeginInvoke(new Action(() => t.GetAwaiter().GetResult()));
            }, uiScheduler);
        }

        /// <summary>
        /// Reloads the current page with the current count, or does nothing while a load is
        /// running.
        /// </summary>
        internal void RefreshData()
        {
            if (this.mIsBusy)
            {
                return;
            }
            this.RequestAndWaitForData(this.mPage, this.mCountPerPage);
        }
    }

    /// <summary>
    /// Passed to RetrieveData handlers. Page is zero-based and Count is the page size; the two
    /// methods report results back to the view model that raised the event.
    /// </summary>
    public class RetrieveDataEventArgs : EventArgs
    {
        private readonly IRetrieveDataCallback mReporter;

        internal RetrieveDataEventArgs(IRetrieveDataCallback reporter)
        {
            this.mReporter = reporter;
        }

        public int Page { get; set; }

        public int Count { get; set; }

        /// <summary>
        /// May be called from the handler's worker thread; the view model adds each item on the UI
        /// thread.
        /// </summary>
        public void PushItem(object item)
        {
            this.mReporter.PushItem(item);
        }

        /// <summary>
        /// Takes the full item count, not the count of this page, since the number of pages is
        /// derived from it.
        /// </summary>
        public void SetTotalCount(int totalCount)
        {
            this.mReporter.SetTotalCount(totalCount);
        }
    }
}
