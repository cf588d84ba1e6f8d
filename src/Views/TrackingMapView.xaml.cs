/*
 * Xamarin.Forms page code-behind whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.draravo.mobile.gastracker.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrackingMapView : ContentPage
    {
        public TrackingMapView()
        {
            // Builds the XAML layout before named elements can be used.
            InitializeComponent();
        }
    }
}
