/*
 * Marker kinds for map pins; MapMarkerPin starts at Default.
 */
namespace com.draravo.mobile.gastracker.Enums
{
    public enum MapMarkerTypes
    {
        Default,
        Truck
    }
}
