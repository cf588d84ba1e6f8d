/*
 * Turns one order's unservice reason into the display values for an order card: the first status
 * line, the second line holding a date, an icon string and an icon colour. The same three cases
 * run through all four status methods. A null reason means scheduled, a reason of 0 means
 * delivered, and any other number means not serviced. IsMapIconVisible looks only at the ship date
 * and decides whether the tracking map can be offered.
 */
using System;
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Resources;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Util
{
    public class ModelUtil
    {
        #region Public Methods
        /// <summary>
        /// Returns localized text. For example, null gives the scheduled text, 0 the delivered
        /// text, 47 the Monday reschedule text, and an unlisted code such as 5 the generic delayed
        /// text.
        /// </summary>
        public static string GetDeliveryStatusLine1(UserOrderHistory order)
        {
            string status = string.Empty;
            if(order.UnserviceReasonId.HasValue && order.UnserviceReasonId == 0)
            {
                status = AppResources.OrderCard_DeliveryStatus_Delivered;
            }
            else if (order.UnserviceReasonId.HasValue)
            {
                // Only the listed reason codes have their own resource strings; every other
                // non-zero code falls through to default.
                switch(order.UnserviceReasonId.Value)
                {
                    case 2:
                        status = AppResources.UnservicedReason_2_NoGasRequired;
                        break;
                    case 3:
                        status = AppResources.UnservicedReason_3_Canceled;
                        break;
                    case 32:
                        status = AppResources.UnservicedReason_32_NoGasRequired;
                        break;
                    case 39:
                        status = AppResources.UnservicedReason_39_ProductShortage;
                        break;
                    case 43:
                        status = AppResources.UnservicedReason_43_Closed;
                        break;
                    case 47:
                        status = AppResources.UnservicedReason_47_ReschMonday;
                        break;
                    case 49:
                        status = AppResources.UnservicedReason_49_ReschTuesday;
                        break;
                    case 51:
                        status = AppResources.UnservicedReason_51_ReschWednesday;
                        break;
                    case 53:
                        status = AppResources.UnservicedReason_53_ReschThursday;
                        break;
                    case 55:
                        status = AppResources.UnservicedReason_55_ReschFriday;
                        break;
                    case 63:
                        status = AppResources.UnservicedReason_63_Weather;
                        break;
                    default:
                        status = AppResources.OrderCard_DeliveryStatus_Delayed;
                        break;
                }
            }
            else if(!order.UnserviceReasonId.HasValue)
            {
                status = AppResources.OrderCard_DeliveryStatus_Scheduled;
            }

            return status;
        }

        /// <summary>
        /// Fills the second line only for scheduled (null reason) or delivered (reason 0) orders;
        /// any other reason returns an empty string.
        /// </summary>
        public static string GetDeliveryStatusLine2(UserOrderHistory order)
        {
            string status = string.Empty;
            if (!order.UnserviceReasonId.HasValue || (order != null && order.UnserviceReasonId.HasValue && order.UnserviceReasonId.Value == 0))
            {
                // DeliveryDate must have a value in these two cases, or Value throws. The "D"
                // format is the current culture's long date pattern, so the wording follows the
                // device language.
                status = order.DeliveryDate.Value.ToString("D");
            }
            return status;
        }

        /// <summary>
        /// Uses the same three cases as GetDeliveryStatusLine1: delivered gives Check, any non-zero
        /// reason gives ExclamationTriangle, and null gives TruckLoading.
        /// </summary>
        public static string GetDeliveryStatusIcon(UserOrderHistory order)
        {
            string icon = FontAwesome.Check;
            if(order.UnserviceReasonId.HasValue && order.UnserviceReasonId == 0)
            {
                icon = FontAwesome.Check;
            }
            else if (order.UnserviceReasonId.HasValue)
            {
                icon = FontAwesome.ExclamationTriangle;
            }
            else if (!order.UnserviceReasonId.HasValue)
            {
                icon = FontAwesome.TruckLoading;
            }
            
            return icon;
        }

        /// <summary>
        /// Each lookup casts a resource looked up by key from the running Application's resource
        /// dictionary, so the key must exist and hold a Color. A non-zero reason gets the built-in
        /// orange instead.
        /// </summary>
        public static Color GetDeliveryStatusIconColor(UserOrderHistory order)
        {
            Color color = Color.Black;
            if (order.UnserviceReasonId.HasValue && order.UnserviceReasonId == 0)
            {
                color = (Color)Application.Current.Resources["DraravoSignalGreen"];
            }
            else if (order.UnserviceReasonId.HasValue)
            {
                color = Color.Orange;
            }
            else if (!order.UnserviceReasonId.HasValue)
            {
                color = (Color)Application.Current.Resources["DraravoBlue"];
            }

            return color;
        }

        /// <summary>
        /// True only when ShipDate is set and falls on today's date in device-local time. For
        /// example, a ship date of yesterday, or no ship date, hides the icon.
        /// </summary>
        public static bool IsMapIconVisible(UserOrderHistory order)
        {
            bool isVisible = true;
            if (!order.ShipDate.HasValue || order.ShipDate.Value.Date != DateTime.Now.Date)
                isVisible = false;

            return isVisible;
        }
        #endregion
    }
}
