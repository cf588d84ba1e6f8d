using com.draravo.mobile.gastracker.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace com.draravo.mobile.gastracker.Controls
{
    /// <summary>
    /// A pin that knows which marker it is drawn with.
    /// </summary>
    public class MapMarkerPin : Pin
    {
        public static readonly BindableProperty MarkerTypeProperty = BindableProperty.Create(nameof(MarkerType), typeof(MapMarkerTypes), typeof(MapMarkerPin), MapMarkerTypes.Default);

        public MapMarkerTypes MarkerType
        {
            get => (MapMarkerTypes)GetValue(MarkerTypeProperty);
            set => SetValue(MarkerTypeProperty, value);
        }
    }
}
