/*
 * Code-behind for a content page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.draravo.mobile.gastracker.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsView : ContentPage
    {
        public TermsView()
        {
            // Creates the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
