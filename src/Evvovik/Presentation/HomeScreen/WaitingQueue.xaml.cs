using System.Windows.Controls;
using System.Windows.Input;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    /// The home screen's list of open orders; a double click accepts the order.
    /// </summary>
    public partial class WaitingQueue : UserControl
    {
        public WaitingQueue()
        {
            InitializeComponent();
        }

        private void OrderListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (OrderList.SelectedItem as OrderViewModel)?.AcceptOrder();
        }
    }
}
