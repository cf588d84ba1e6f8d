/*
 * Describes one order of the history list. The computed properties at the end keep no state of
 * their own: each read hands the whole object to ModelUtil again. The class raises no change
 * events, so a binding shows new values only when it is bound anew.
 */
using System;
using com.draravo.mobile.gastracker.Util;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Accustar.Models
{
    /// <summary>
    /// One order of the user's customers; the delivery status shown on its card is derived
    /// through ModelUtil.
    /// </summary>
    public class UserOrderHistory
    {
        /// <summary>
        /// The long id that GetUserOrderDetails takes to fetch this order's lines.
        /// </summary>
        public long PddsOrderId { get; set; }

        public string PDDSOrderNumber { get; set; }

        public string CustomerName { get; set; }

        public string CustomerNumber { get; set; }

        public int? UnserviceReasonId { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public DateTime? ShipDate { get; set; }

        /// <summary>
        /// Nullable, while the document requests take a plain int, so a caller needs a value here
        /// before asking for the document.
        /// </summary>
        public int? PrintId { get; set; }

        public int? LocationID { get; set; }

        public string RouteNumber { get; set; }

        public string DeliveryStatusLine1 => ModelUtil.GetDeliveryStatusLine1(this);

        public string DeliveryStatusLine2 => ModelUtil.GetDeliveryStatusLine2(this);

        public string DeliveryStatusIcon => ModelUtil.GetDeliveryStatusIcon(this);

        public Color DeliveryStatusIconColor => ModelUtil.GetDeliveryStatusIconColor(this);

        public bool IsMapIconVisible => ModelUtil.IsMapIconVisible(this);
    }
}
