/*
 * Builds the main master-detail page from its XAML and shows the master pane as a popover over the
 * detail.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Views
{
    [DesignTimeVisible(false)]
    public partial class MainView : MasterDetailPage
    {
        public MainView()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so this value replaces any master behavior the
            // XAML sets.
            MasterBehavior = MasterBehavior.Popover;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
