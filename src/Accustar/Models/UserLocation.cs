namespace com.draravo.mobile.gastracker.Accustar.Models
{
    /// <summary>
    /// Where a customer is and where the vehicle of the delivering route is.
    /// </summary>
    public class UserLocation
    {
        public string CustomerName { get; set; }

        public string CustomerAddress { get; set; }

        public string CustomerCity { get; set; }

        public string CustomerState { get; set; }

        public string CustomerZipCode { get; set; }

        public string CustomerCountry { get; set; }

        public double? CustomerLatitude { get; set; }

        public double? CustomerLongitude { get; set; }

        public double? VehicleLatitude { get; set; }

        public double? VehicleLongitude { get; set; }
    }
}
