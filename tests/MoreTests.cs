/*
 * Tests for the menu's Link Account, About and logging, run with a user signed in by the
 * constructor. Open takes a menu position: 2 gives Link Account, 3 About and 0 Home, as the type
 * asserts show. The Link Account test registers a throwaway user through the client service and
 * signs in as that user. It links and removes a customer, checking the view model, the saved
 * settings and the fixture store, then signs in again with the parameterless SignIn.
 */
using com.draravo.mobile.gastracker.Resources;
using com.draravo.mobile.gastracker.Services.Interfaces;
using com.draravo.mobile.gastracker.Util;
using com.draravo.mobile.gastracker.ViewModels;
using com.draravo.mobile.gastracker.Views;
using Xamarin.Essentials;
using Xunit;

namespace Tests
{
    /// <summary>Link Account, About and the log.</summary>
    public class MoreTests : AppTest
    {
        public MoreTests(PhoneFixture fixture) : base(fixture)
        {
            EnsureSignedIn();
        }

        [Fact]
        public async Task LinkAccountListsLinksAndRemovesCustomers()
        {
            Open(2);
            var link = Assert.IsType<LinkAccountViewModel>(Current.BindingContext);
            // The account signed in by the constructor starts with these three customers, in this
            // order.
            Assert.Equal(new[] { "10001", "10002", "10003" }, link.Customers.Select(c => c.CustomerNumber));

            // A user with no customer yet signs in; the app returns to Link Account.
            string email = $"link-{Guid.NewGuid():N}@example.com";
            await Resolve<IAccustarClientService>().RegisterAccount(email, "Orchard2026", "Kim", "Lee", "Lee Farms");
            SignIn(email, "Orchard2026");
            Assert.Empty(link.Customers);

            // Opens the link modal, fills it, taps OK and answers the alert. It returns the alert
            // text and checks that the modal has closed in both cases.
            string Link(string order, string customer)
            {
                Tap(link.LinkAccountCommand);
                Assert.True(link.IsLinkAccountModalVisible);
                Phone.Run(() =>
                {
                    link.OrderNumber = order;
                    link.CustomerNumber = customer;
                });
                Tap(link.LinkAccountModalOkCommand);
                string message = AlertAnswered("OK");
                Assert.False(link.IsLinkAccountModalVisible);
                return message;
            }

            // Order 700101 with customer 10004 is refused and links nothing. Order 700401 with the
            // same customer succeeds and adds one customer.
            Assert.Equal(AppResources.LinkAccount_ErrorMsg_AddCustomer, Link("700101", "10004"));
            Assert.Empty(link.Customers);
            Assert.Equal(AppResources.LinkAccount_Success_AddCustomer, Link("700401", "10004"));
            Assert.Equal("SUNRISE BAKERY", Assert.Single(link.Customers).CustomerName);

            // Home reads the saved list: with a customer linked it asks nothing.
            Open(0);
            Assert.Null(Phone.Alert);
            Assert.IsType<HomeView>(Current);

            Open(2);
            var added = link.Customers.Single();
            // Answering "No" keeps the customer. The second tap, answered "Yes", removes it from
            // the view model, the settings and the store's user.
            Tap(link.RemoveCustomerCommand, added);
            Assert.Equal(string.Format(AppResources.LinkAccount_QuestionCanDelete, "10004", "SUNRISE BAKERY"), AlertAnswered("No"));
            Assert.Single(link.Customers);
            Tap(link.RemoveCustomerCommand, added);
            AlertAnswered("Yes");
            Assert.Empty(link.Customers);
            Assert.Empty(await Resolve<ISettingsService>().GetUserCustomers());
            Assert.Empty(Fixture.Store.FindUser(email).Customers);
            SignIn();
        }

        [Fact]
        public void AboutShowsTheVersionRatesTheAppAndEmailsSupport()
        {
            Open(3);
            var about = Assert.IsType<AboutViewModel>(Current.BindingContext);
            Assert.Equal($"{AppResources.About_Version} 1.0.0", about.VersionNumber);

            // The rate and email actions are checked by what they write to the console. The
            // finally block restores the console even when a tap throws, so later output is not
            // captured.
            var console = new StringWriter();
            var original = Console.Out;
            Console.SetOut(console);
            try
            {
                Tap(about.RateAppCommand);
                Tap(about.EmailCommand);
            }
            finally
            {
                Console.SetOut(original);
            }
            Assert.Contains($"review page of {AppInfo.PackageName}", console.ToString());
            Assert.Contains($"To: support@draravo.com | Subject: {AppResources.About_Email_Subject}", console.ToString());
        }

        [Fact]
        public void TheLogFileHoldsWhatTheAppLogs()
        {
            // A fresh Guid makes the marker unique in a log file that earlier runs may have
            // written to.
            string marker = $"log check {Guid.NewGuid():N}";
            DraravoLogger.Warning(marker);
            SignIn();
            string log = File.ReadAllText(Path.Combine(FileSystem.AppDataDirectory, "gastracker.log"));
            Assert.Contains("WARN com.draravo.mobile.gastracker.Util.DraravoLogger " + marker, log);
            // The search starts at the marker, so only a POST response logged after it counts:
            // that is, the one from this test's SignIn. If the marker were missing, the
            // Assert.Contains above would already have failed before the Substring call.
            Assert.Contains("POST Response: OK", log.Substring(log.IndexOf(marker)));
        }
    }
}
