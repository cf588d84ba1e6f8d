/*
 * Sets the MenuTitle of the MainViewModel bound to the main page, and does nothing when there is
 * no main page or its binding context is another type.
 */
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.ViewModels;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Services
{
    public class MenuService : IMenuService
    {
        public MenuService() { }

        public void SetMenuTitle(string title)
        {
            if (Application.Current?.MainPage?.BindingContext is MainViewModel)
            {
                (Application.Current.MainPage.BindingContext as MainViewModel).MenuTitle = title;
            }
        }
    }
}
