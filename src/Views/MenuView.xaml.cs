using System.ComponentModel;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Views
{
    [DesignTimeVisible(false)]
    public partial class MenuView : ContentPage
    {
        public MenuView()
        {
            // Builds the controls declared in the page's XAML; anything touching named elements
            // must run after this.
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            // Only calls the base, so the new binding context still reaches child elements.
            base.OnBindingContextChanged();
        }
    }
}
