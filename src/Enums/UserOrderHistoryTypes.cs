/*
 * Each name is written into the order history address as text.
 */
namespace com.draravo.mobile.gastracker.Enums
{
    public enum UserOrderHistoryTypes
    {
        Latest
    }
}
