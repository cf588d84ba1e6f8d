/*
 * Drives the signed-in app through the view models its pages are bound to and through the phone
 * host's text dump of the screen, checking Home's day list, Deliveries search and paging, the
 * order card's status and icons, and the screens those icons open. The counts asserted come from
 * the local web service's data for the days around today. Each test instance signs in first, and
 * most tests begin on Home for today. Screen lines carry bracketed numbers, and NumberOf reads
 * them so that "tap" and "scroll" commands can target a row.
 */
using System.Text.RegularExpressions;
using com.draravo.mobile.gastracker.Accustar.Models;
using com.draravo.mobile.gastracker.Controls;
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.ViewModels;
using com.draravo.mobile.gastracker.Views;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    /// <summary>Home, Deliveries, the order card and what it opens.</summary>
    public class OrdersTests : AppTest
    {
        /// <summary>
        /// Resolved once per test instance through the app's locator, so the tests can set its date
        /// and run its commands directly.
        /// </summary>
        private readonly HomeViewModel mHome = Resolve<HomeViewModel>();

        public OrdersTests(PhoneFixture fixture) : base(fixture)
        {
            // A previous test may have left the shared phone signed out, so each test starts by
            // signing in.
            EnsureSignedIn();
        }

        /// <summary>Home on today's orders.</summary>
        private void OpenHomeToday()
        {
            // The date is set before the menu entry opens, so Home loads today's orders rather
            // than whatever day an earlier test left.
            Phone.Run(() => mHome.CurrentDate = DateTime.Now);
            Open(0);
            Assert.IsType<HomeView>(Current);
        }

        /// <summary>
        /// Single fails the test if the number is missing from the loaded page or appears more than
        /// once.
        /// </summary>
        private UserOrderHistory Order(string number) => mHome.OrderHistory.Single(o => o.PDDSOrderNumber == number);

        /// <summary>The number the screen gives the first line that matches.</summary>
        private static string NumberOf(string screen, string pattern) =>
            Regex.Match(screen, @"\[(\d+)\][^\[\n]*" + pattern).Groups[1].Value;

        /// <summary>
        /// Matches a bracketed number followed, on the same line and before any other bracket, by
        /// the pattern; for "[12] more rows" and "more rows" it returns "12". If nothing matches,
        /// the result is an empty string.
        /// </summary>
        [Fact]
        public void HomeShowsTheDaysOrdersAndPagesAsTheListScrolls()
        {
            OpenHomeToday();
            // Today's first page holds 10 orders, and scrolling to the "more rows" entry loads the
            // remaining 2.
            Assert.Equal(10, mHome.OrderHistory.Count);
            Assert.All(mHome.OrderHistory, o => Assert.Equal(DateTime.Today, o.DeliveryDate));

            // The rows appear through the list's ItemAppearing, as the user scrolls down.
            string screen = Phone.Show();
            Phone.Command("scroll " + NumberOf(screen, "more rows"));
            Phone.Show();
            Assert.Equal(12, mHome.OrderHistory.Count);

            // A second tap while the day's orders load changes nothing.
            Phone.Run(() =>
            {
                // Both executions happen in one Run, so the second arrives while the first is
                // still loading and must be ignored; the date moves back only one day.
                mHome.PreviousDateCommand.Execute(null);
                mHome.PreviousDateCommand.Execute(null);
            });
            Assert.Equal(DateTime.Today.AddDays(-1), mHome.CurrentDate.Date);
            // Yesterday has 6 orders.
            Assert.Equal(6, mHome.OrderHistory.Count);
            Assert.All(mHome.OrderHistory, o => Assert.Equal(DateTime.Today.AddDays(-1), o.DeliveryDate));
            // Each Tap waits until the app is idle, so each one advances a full day: first to
            // today, then to tomorrow with its 4 orders.
            Tap(mHome.NextDateCommand);
            Tap(mHome.NextDateCommand);
            Assert.Equal(4, mHome.OrderHistory.Count);
            Assert.False(mHome.IsEmptyLabelVisible);
            // The day after tomorrow has no orders, so the list is empty and the empty label
            // shows.
            Tap(mHome.NextDateCommand);
            Assert.Empty(mHome.OrderHistory);
            Assert.True(mHome.IsEmptyLabelVisible);
        }

        [Fact]
        public async Task HomeAsksToLinkACustomerWhenNoneIsLinked()
        {
            // The account store lives for the whole run, so a fresh address keeps this
            // registration from clashing with an earlier one.
            string email = $"nolink-{Guid.NewGuid():N}@example.com";
            await Resolve<IAccustarClientService>().RegisterAccount(email, "Orchard2026", "Kim", "Lo", "Lo Farms");
            OpenHomeToday();
            SignIn(email, "Orchard2026");
            // Answering No keeps the user on Home with an empty list.
            Assert.Equal(AppResources.Question_NoLinkedCustomers, AlertAnswered("No"));
            Assert.IsType<HomeView>(Current);
            Assert.True(mHome.IsEmptyLabelVisible);

            // Opening Home again repeats the question, and this time Yes leads to the link screen.
            Open(0);
            Assert.Equal(AppResources.Question_NoLinkedCustomers, AlertAnswered("Yes"));
            Assert.IsType<LinkAccountView>(Current);
            // Later tests share the phone, so the demo account is signed in again.
            SignIn();
        }

        [Fact]
        public void DeliveriesSearchesByEachOptionAndPages()
        {
            Open(1);
            var deliveries = Assert.IsType<DeliveriesViewModel>(Current.BindingContext);
            // The drop-down offers the three customer numbers linked to the demo account.
            Assert.Equal(new[] { "10001", "10002", "10003" }, deliveries.SearchDropDownList);
            Assert.Equal(10, deliveries.OrderHistory.Count);
            // Rows that appear while the next page loads neither fetch a page nor skip one.
            Phone.Run(() =>
            {
                // Rows 8 to 10 appear together in one Run. The copy made by ToList keeps the loop
                // off a list that the command may grow, and the count of 20 shows that exactly one
                // page was fetched.
                foreach (var order in deliveries.OrderHistory.Skip(7).ToList())
                    deliveries.ItemAppearingCommand.Execute(order);
            });
            Assert.Equal(20, deliveries.OrderHistory.Count);
            // Row 18 appearing fetches a third page, and 30 distinct order numbers show that no
            // page was repeated or skipped.
            Tap(deliveries.ItemAppearingCommand, deliveries.OrderHistory[17]);
            Assert.Equal(30, deliveries.OrderHistory.Select(o => o.PDDSOrderNumber).Distinct().Count());
            // The merged pages keep the newest delivery date first.
            Assert.Equal(deliveries.OrderHistory.OrderByDescending(o => o.DeliveryDate).Select(o => o.DeliveryDate), deliveries.OrderHistory.Select(o => o.DeliveryDate));

            // Sets the option and its input in one Run, then searches. Every search is expected to
            // return rows, and a copy of them is handed back.
            List<UserOrderHistory> Search(string option, Action input = null)
            {
                Phone.Run(() =>
                {
                    deliveries.SearchSelectedItem = option;
                    input?.Invoke();
                });
                Tap(deliveries.SearchCommand);
                Assert.NotEmpty(deliveries.OrderHistory);
                return deliveries.OrderHistory.ToList();
            }

            Assert.Equal("700105", Assert.Single(Search(AppResources.Delivery_SearchPicker_OrderNumber, () => deliveries.SearchCriteria = "700105")).PDDSOrderNumber);
            Assert.All(Search(AppResources.Delivery_SearchPicker_CustomerNumber, () => deliveries.SearchDropDownSelectedItem = "10002"), o => Assert.Equal("10002", o.CustomerNumber));
            // The customer-number option shows the drop-down, and the date option shows the date
            // picker.
            Assert.True(deliveries.IsSearchDropDownVisible);
            Assert.All(Search(AppResources.Delivery_SearchPicker_DeliveryDate, () => deliveries.SearchDate = DateTime.Today.AddDays(-2)), o => Assert.Equal(DateTime.Today.AddDays(-2), o.DeliveryDate));
            Assert.True(deliveries.IsSearchDatePickerVisible);
            // Delivered orders have no unserviced reason, delayed ones have one, and not-shipped
            // ones have no ship date.
            Assert.All(Search(AppResources.Delivery_SearchPicker_Delivered), o => Assert.Equal(0, o.UnserviceReasonId));
            Assert.All(Search(AppResources.Delivery_SearchPicker_Delayed), o => Assert.True(o.UnserviceReasonId > 0));
            Assert.All(Search(AppResources.Delivery_SearchPicker_NotShipped), o => Assert.Null(o.ShipDate));
            // The status options need no typed input, so the search bar stays hidden.
            Assert.False(deliveries.IsSearchBarVisible);
            // Latest returns a first page of 10 again.
            Assert.Equal(10, Search(AppResources.Delivery_SearchPicker_Latest).Count);
        }

        [Fact]
        public void OrderCardShowsTheStatusAndItsIconsOpenTheirScreens()
        {
            OpenHomeToday();
            // Splits the dump before each "[n] row " marker, so each piece holds one card and the
            // numbered icons inside it.
            var rows = Regex.Split(Phone.Show(), @"(?=\[\d+\] row )");
            string Row(string number) => rows.Single(r => r.Contains("Order #:  " + number));

            // A delivered card shows the check icon, the delivered status, today's long date, and
            // both the signature and map icons. A card that has not shipped shows neither icon,
            // and a rescheduled card shows its reason text instead of a date.
            string delivered = Row("700112");
            Assert.Contains("<Check #FF2E9E45>", delivered);
            Assert.Contains(AppResources.OrderCard_DeliveryStatus_Delivered, delivered);
            Assert.Contains(DateTime.Today.ToString("D"), delivered);
            Assert.Contains("<FileSignature", delivered);
            Assert.Contains("<MapMarkedAlt", delivered);
            string notShipped = Row("700111");
            Assert.Contains("<TruckLoading #FF005DAA>", notShipped);
            Assert.Contains(AppResources.OrderCard_DeliveryStatus_Scheduled, notShipped);
            Assert.DoesNotContain("<MapMarkedAlt", notShipped);
            Assert.DoesNotContain("<FileSignature", notShipped);
            string rescheduled = Row("700110");
            Assert.Contains("<ExclamationTriangle #FFFFA500>", rescheduled);
            Assert.Contains(AppResources.UnservicedReason_47_ReschMonday, rescheduled);
            Assert.DoesNotContain(DateTime.Today.ToString("D"), rescheduled);

            // Numbers are taken from within the card's own text, so each tap hits that card's
            // icon.
            Phone.Command("tap " + NumberOf(delivered, "<ListAlt"));
            Assert.IsType<OrderDetailsView>(Current);
            Phone.Command("back");
            Phone.Command("tap " + NumberOf(delivered, "<MapMarkedAlt"));
            Assert.IsType<TrackingMapView>(Current);
            Phone.Command("back");
            Phone.Command("tap " + NumberOf(delivered, "<FileSignature"));
            // Declining the email offer still opens the document.
            Phone.Answer("No");
            Assert.IsType<PdfView>(Current);
        }

        [Fact]
        public void OrderDetailsListTheLinesByLineNumber()
        {
            OpenHomeToday();
            Tap(mHome.ShowOrderDetailsCommand, Order("700105"));
            var details = Assert.IsType<OrderDetailsViewModel>(Current.BindingContext);
            Assert.Equal("700105", details.OrderHistoryItem.PDDSOrderNumber);
            // The order's lines are listed in line-number order.
            Assert.Equal(new[] { 1, 2, 3 }, details.OrderDetails.Select(d => d.LineNumber));
        }

        [Fact]
        public async Task SignatureAsksToEmailThenShowsTheDocument()
        {
            OpenHomeToday();
            var order = Order("700112");
            Tap(mHome.ShowSignatureCommand, order);
            // The question includes the signed-in user's address.
            Assert.Equal(string.Format(AppResources.OrderCard_ViewSignatureQuestion, Email), AlertAnswered("Yes"));

            var pdf = Assert.IsType<PdfViewModel>(Current.BindingContext);
            // The document is fetched by the order's print id with the stored access token, and
            // the screen reports a PDF loaded with status 200.
            Assert.EndsWith($"/api/documents/{order.PrintId}", pdf.PdfUrl);
            Assert.Equal((await Resolve<ISettingsService>().GetAccessToken()).AccessToken, pdf.AccessToken);
            Assert.Contains("loaded: 200 OK, application/pdf", Phone.Show());
            // The mail can arrive after the app goes idle, so the store is polled every 100 ms, up
            // to about five seconds.
            for (int i = 0; i < 50 && !Fixture.Store.Mails.Any(m => m.Contains("order 700112")); i++)
                await Task.Delay(100);
            Assert.Contains(Fixture.Store.Mails, m => m.Contains("order 700112") && m.Contains(Email));
        }

        [Fact]
        public void TrackingMapPinsTheCustomerAndTheVehicle()
        {
            OpenHomeToday();
            Tap(mHome.ShowMapCommand, Order("700112"));
            var map = ((TrackingMapView)Current).FindByName<BindableMap>("map");
            // The customer pin comes first and the truck pin second, and the map centres on the
            // customer with a radius of about one mile.
            Assert.Equal(2, map.Pins.Count);
            var customer = (MapMarkerPin)map.Pins[0];
            Assert.Equal("MILLER FARMS", customer.Label);
            Assert.Equal(40.5861, customer.Position.Latitude, 4);
            Assert.Equal(com.draravo.mobile.gastracker.Enums.MapMarkerTypes.Truck, ((MapMarkerPin)map.Pins[1]).MarkerType);
            Assert.Equal(customer.Position, map.VisibleRegion.Center);
            Assert.Equal(1.0, map.VisibleRegion.Radius.Miles, 1);
        }

        [Fact]
        public async Task UnauthorizedListOpensSignIn()
        {
            var settings = Resolve<ISettingsService>();
            var token = await settings.GetAccessToken();
            // The stored token is replaced with a value the server rejects, so the list request
            // fails as unauthorized.
            token.AccessToken = "revoked";
            await settings.SetAccessToken(token);
            Open(1);
            Assert.IsType<LoginView>(Current);
            // Signing in again leaves a valid token for the tests that follow.
            SignIn();
        }
    }
}
