/*
 * Code-behind for a compiled XAML page whose constructor only loads the layout defined in markup.
 */
using com.draravo.mobile.gastracker.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.draravo.mobile.gastracker.Views
{
    /// <summary>
    /// Provides order details.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailsView : ContentPage
    {
        /// <summary>
        /// <see cref="OrderDetailsView"/>
        /// </summary>
        public OrderDetailsView()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
