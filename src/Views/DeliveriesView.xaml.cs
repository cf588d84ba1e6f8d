/*
 * Code-behind for a Xamarin.Forms page whose content is built from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.draravo.mobile.gastracker.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveriesView : ContentPage {
        
        public DeliveriesView() {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
