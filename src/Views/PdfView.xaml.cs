using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.draravo.mobile.gastracker.Views
{
    /// <summary>
    /// Displays PDF.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfView : ContentPage
    {
        /// <summary>
        /// <see cref="PdfView"/>
        /// </summary>
        public PdfView()
        {
            // Creates the web view, whose Uri and AccessToken bind to the Pdf view model.
            this.InitializeComponent();
        }
    }
}
