/*
 * Sets the menu title from outside the menu page.
 */
namespace com.draravo.mobile.gastracker.Services.Interfaces
{
    public interface IMenuService
    {
        void SetMenuTitle(string title);
    }
}
