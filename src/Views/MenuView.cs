namespace com.draravo.mobile.gastracker.Views
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class MenuView : global::Xamarin.Forms.ContentPage
    {
        public MenuView()
        {
            // Builds the layout from MenuView.xaml, whose bindings need MenuTitle, MenuList,
            // ItemTappedCommand.
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }
    }
}
