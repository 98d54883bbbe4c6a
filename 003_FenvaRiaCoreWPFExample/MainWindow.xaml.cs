using System.Linq;
using FenvaRia.Core.WPF.Controls.Paging;

namespace FenvaRia.Core.WPF.Example
{
    public partial class MainWindow
    {
        private static readonly string[] mItems = Enumerable.Range(1, 45).Select(i => "Item " + i).ToArray();

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on a worker thread; serves the asked page (0-based) of the in-memory list.
        /// </summary>
        private void OnRetrieveData(object sender, RetrieveDataEventArgs e)
        {
            foreach (string item in mItems.Skip(e.Page * e.Count).Take(e.Count))
            {
                e.PushItem(item);
            }
            e.SetTotalCount(mItems.Length);
        }
    }
}
