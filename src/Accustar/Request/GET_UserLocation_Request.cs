/*
 * Puts the location lookup into the query string: text values are escaped, and the date goes as
 * yyyy-MM-dd, so any time of day is dropped.
 */
using System;

namespace com.draravo.mobile.gastracker.Accustar.Request
{
    public class GET_UserLocation_Request : BaseRequest
    {
        public GET_UserLocation_Request(string baseUrl, int depotId, string routeNumber, DateTime routeDate, string customerNumber)
        {
            URL = $"{baseUrl}/api/locations?depotId={depotId}&routeNumber={Escape(routeNumber)}&routeDate={routeDate:yyyy-MM-dd}&customerNumber={Escape(customerNumber)}";
        }
    }
}
