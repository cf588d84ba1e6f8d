namespace com.draravo.mobile.gastracker.Accustar.Models
{
    /// <summary>
    /// One line of an order.
    /// </summary>
    public class UserOrderDetail
    {
        public int LineNumber { get; set; }

        public decimal Quantity { get; set; }

        public string ItemNumber { get; set; }

        public string ItemDescription { get; set; }
    }
}
