namespace com.draravo.mobile.gastracker.Accustar.Models
{
    /// <summary>
    /// A customer account linked to a user.
    /// </summary>
    public class AccustarUserCustomers
    {
        public string UserId { get; set; }

        public string CustomerNumber { get; set; }

        public string CustomerName { get; set; }
    }
}
