using com.draravo.mobile.gastracker.Enums;
using Xamarin.Forms.Maps;

namespace com.draravo.mobile.gastracker.Items
{
    /// <summary>
    /// A pin of the tracking map.
    /// </summary>
    public class MapsPinItem
    {
        public Position Position { get; set; }

        public string Address { get; set; }

        public string Description { get; set; }

        public MapMarkerTypes MarkerType { get; set; }
    }
}
