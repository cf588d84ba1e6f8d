/*
 * Checks the delivery status text that ModelUtil derives from an order-history record. The theory
 * maps each UnserviceReasonId to its first status line: null gives "Scheduled", and each listed
 * number gives its listed text. The facts check the second line's date and the map icon. Each case
 * sets only the record fields the check needs.
 */
using System;
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Util;
using Xunit;

namespace Tests
{
    public class ModelUtilTests
    {
        [Theory]
        [InlineData(null, "Scheduled")]
        [InlineData(0, "Delivered")]
        [InlineData(2, "No gas required")]
        [InlineData(3, "Canceled")]
        [InlineData(32, "No gas required")]
        [InlineData(39, "Product shortage")]
        [InlineData(43, "Closed")]
        [InlineData(47, "Rescheduled for Monday")]
        [InlineData(49, "Rescheduled for Tuesday")]
        [InlineData(51, "Rescheduled for Wednesday")]
        [InlineData(53, "Rescheduled for Thursday")]
        [InlineData(55, "Rescheduled for Friday")]
        [InlineData(63, "Delayed by weather")]
        [InlineData(7, "Delayed")]
        public void StatusLineOneNamesEachReasonCode(int? reason, string expected)
        {
            Assert.Equal(expected, ModelUtil.GetDeliveryStatusLine1(new UserOrderHistory { UnserviceReasonId = reason }));
        }

        [Fact]
        public void StatusLineTwoShowsTheDateOnlyForScheduledAndDelivered()
        {
            var day = new DateTime(2026, 3, 5);
            // Only DeliveryDate is set and the reason stays null, the scheduled case. So line two
            // is the date in the current culture's long "D" format.
            Assert.Equal(day.ToString("D"), ModelUtil.GetDeliveryStatusLine2(new UserOrderHistory { DeliveryDate = day }));
        }

        [Fact]
        public void MapIconOnlyForOrdersShippedToday()
        {
            // A ship date one day before now must hide the map icon.
            Assert.False(ModelUtil.IsMapIconVisible(new UserOrderHistory { ShipDate = DateTime.Now.AddDays(-1) }));
        }
    }
}
