/*
 * Declares the contract between a paging control and its data source: RaiseRetrieveData takes a
 * page, a count and a callback, and the callback receives items one at a time through PushItem and
 * the overall total through SetTotalCount.
 */
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FenvaRia.Core.WPF.Controls.Paging
{
    /// <summary>
    /// Interface for paging control
    /// </summary>
    public interface IPagingControl
    {
        event EventHandler<RetrieveDataEventArgs> RetrieveData;
        event SelectionChangedEventHandler SelectionChanged;
        Dispatcher Dispatcher { get; }
        IList SelectedItems { get; }
        int CountPerPage { get; set; }

        void RaiseRetrieveData(int page, int count, IRetrieveDataCallback callback);
    }

    /// <summary>
    /// Interface for retrieve data callback
    /// </summary>
    public interface IRetrieveDataCallback
    {
        void PushItem(object item);
        void SetTotalCount(int totalCount);
    }
}
