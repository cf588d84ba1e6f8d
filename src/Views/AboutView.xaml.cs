/*
 * Xamarin.Forms page whose content is declared entirely in its build-time compiled XAML.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.draravo.mobile.gastracker.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : ContentPage
    {
        public AboutView()
        {
            // Loads the XAML-declared controls; without this call the page renders empty.
            InitializeComponent();
        }
    }
}
