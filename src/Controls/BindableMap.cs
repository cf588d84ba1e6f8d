/*
 * Keeps the map's pins in step with a bound list. Any change of ItemsSource or ItemTemplate, and
 * any change event of an observable ItemsSource, rebuilds every pin from scratch: Pins is cleared,
 * then the template is inflated once per item with that item as its binding context. Only template
 * content that is a Pin yields a pin; other content is dropped without error. Setting MapSpan
 * moves the map there, while a null span leaves the map where it is.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace com.draravo.mobile.gastracker.Controls
{
    /// <summary>
    /// A map whose pins are made from ItemsSource through ItemTemplate, and that moves to
    /// MapSpan whenever it changes.
    /// </summary>
    public class BindableMap : Map
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(BindableMap), null,
            propertyChanged: (b, o, n) => ((BindableMap)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(BindableMap), null,
            propertyChanged: (b, o, n) => ((BindableMap)b).CreatePins());

        public static readonly BindableProperty MapSpanProperty = BindableProperty.Create(nameof(MapSpan), typeof(MapSpan), typeof(BindableMap), null,
            propertyChanged: (b, o, n) =>
            {
                if (n is MapSpan span)
                {
                    ((BindableMap)b).MoveToRegion(span);
                }
            });

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public MapSpan MapSpan
        {
            get => (MapSpan)GetValue(MapSpanProperty);
            set => SetValue(MapSpanProperty, value);
        }

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            // Unhooking the old collection stops a replaced list from still rebuilding this map's
            // pins.
            if (oldItems is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnCollectionChanged;
            }
            if (newItems is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnCollectionChanged;
            }
            CreatePins();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Whatever the change, even a single add, the whole pin set is rebuilt; with 50 items,
            // adding one inflates 51 pins.
            CreatePins();
        }

        private void CreatePins()
        {
            // Clearing comes first, so a null source or template leaves the map with no pins
            // rather than stale ones.
            Pins.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                if (ItemTemplate.CreateContent() is Pin pin)
                {
                    pin.BindingContext = item;
                    Pins.Add(pin);
                }
            }
        }
    }
}
