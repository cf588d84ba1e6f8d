using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.draravo.mobile.gastracker.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage
    {
        public LoginView()
        {
            // Loads the XAML, which also binds the Login view model from ViewModelLocator.
            InitializeComponent();
        }
    }
}
