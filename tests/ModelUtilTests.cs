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
            Assert.Equal(day.ToString("D"), ModelUtil.GetDeliveryStatusLine2(new UserOrderHistory { DeliveryDate = day }));
            Assert.Equal(day.ToString("D"), ModelUtil.GetDeliveryStatusLine2(new UserOrderHistory { UnserviceReasonId = 0, DeliveryDate = day }));
            Assert.Equal(string.Empty, ModelUtil.GetDeliveryStatusLine2(new UserOrderHistory { UnserviceReasonId = 47, DeliveryDate = day }));
        }

        [Fact]
        public void IconFollowsTheThreeStates()
        {
            Assert.Equal(FontAwesome.TruckLoading, ModelUtil.GetDeliveryStatusIcon(new UserOrderHistory()));
            Assert.Equal(FontAwesome.Check, ModelUtil.GetDeliveryStatusIcon(new UserOrderHistory { UnserviceReasonId = 0 }));
            Assert.Equal(FontAwesome.ExclamationTriangle, ModelUtil.GetDeliveryStatusIcon(new UserOrderHistory { UnserviceReasonId = 63 }));
        }

        [Fact]
        public void MapIconOnlyForOrdersShippedToday()
        {
            Assert.True(ModelUtil.IsMapIconVisibile(new UserOrderHistory { ShipDate = DateTime.Now }));
            Assert.False(ModelUtil.IsMapIconVisibile(new UserOrderHistory { ShipDate = DateTime.Now.AddDays(-1) }));
            Assert.False(ModelUtil.IsMapIconVisibile(new UserOrderHistory()));
        }
    }
}
