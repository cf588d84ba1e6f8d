/*
 * Shows a delivery on a map with a customer pin and a truck pin. It starts centred 10 miles around
 * the default position from GasTrackerSettings. When it is initialized with a UserOrderHistory, it
 * asks the Accustar client for that order's location and replaces the pins. A customer position,
 * when present, recentres the map at 1 mile. Failures go to the base ExceptionHandler, and IsBusy
 * is cleared afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Core;
using com.draravo.mobile.gastracker.Enums;
using com.draravo.mobile.gastracker.Items;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using Xamarin.Forms.Maps;

namespace com.draravo.mobile.gastracker.ViewModels
{
    public class TrackingMapViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// The pin collection object is kept for the view model's lifetime; loads clear and refill
        /// it rather than replacing it.
        /// </summary>
        private ObservableCollection<MapsPinItem> mMapPins;
        private MapSpan mMapSpan;
        #endregion

        public ObservableCollection<MapsPinItem> MapPins
        {
            get => mMapPins;
            set => Set(ref mMapPins, value);
        }

        public MapSpan MapSpan
        {
            get => mMapSpan;
            set => Set(ref mMapSpan, value);
        }

        #region Constructors
        public TrackingMapViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, IAccustarClientService accustarClientService, IMenuService menuService) : base(dialogService, navigationService, settingsService, accustarClientService, menuService)
        {
            MapSpan = MapSpan.FromCenterAndRadius(GasTrackerSettings.DefaultStartingPosition, Distance.FromMiles(10));
            MapPins = new ObservableCollection<MapsPinItem>();
        }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Any parameter other than a UserOrderHistory leaves the map on its current span and pins.
        /// </summary>
        public override async Task InitializeAsync(object parameter)
        {
            await base.InitializeAsync(parameter);
            if (parameter is UserOrderHistory order)
            {
                await GetLocationData(order);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Does nothing unless the order has both LocationID and ShipDate, because GetUserLocation
        /// needs both along with RouteNumber and CustomerNumber.
        /// </summary>
        private async Task GetLocationData(UserOrderHistory order)
        {
            try
            {
                if (!IsBusy)
                {
                    IsBusy = true;
                    if (order.LocationID.HasValue && order.ShipDate.HasValue)
                    {
                        var loc = await mAccustarClientService.GetUserLocation(order.LocationID.Value, order.RouteNumber, order.ShipDate.Value, order.CustomerNumber);

                        // Old pins are removed first, so an earlier order's markers never remain
                        // once the new location arrives.
                        MapPins.Clear();

                        // Each pin is added only when both coordinates are present. If only the
                        // vehicle position is known, the map keeps its previous span, because only
                        // the customer pin sets MapSpan.
                        if(loc.CustomerLatitude.HasValue && loc.CustomerLongitude.HasValue)
                        {
                            var custPin = new MapsPinItem()
                            {
                                Position = new Position(loc.CustomerLatitude.Value, loc.CustomerLongitude.Value),
                                Address = $"{loc.CustomerAddress}{Environment.NewLine}{loc.CustomerCity}, {loc.CustomerState} {loc.CustomerZipCode} {Environment.NewLine}{loc.CustomerCountry}",
                                Description = loc.CustomerName,
                                MarkerType = MapMarkerTypes.Default
                            };
                            MapPins.Add(custPin);
                            MapSpan = MapSpan.FromCenterAndRadius(custPin.Position, Distance.FromMiles(1));
                        }

                        if(loc.VehicleLatitude.HasValue && loc.VehicleLongitude.HasValue)
                        {
                            var vehiclePin = new MapsPinItem()
                            {
                                Position = new Position(loc.VehicleLatitude.Value, loc.VehicleLongitude.Value),
                                Description = AppResources.TrackingMap_Vehicle,
                                MarkerType = MapMarkerTypes.Truck
                            };
                            MapPins.Add(vehiclePin);
                        }
                        // Raises a change for the MapPins property itself after all adds, in
                        // addition to the collection's own notices for each add.
                        RaisePropertyChanged(nameof(MapPins));
                    }
                }
            }
            catch (Exception ex)
            {
                await ExceptionHandler(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
