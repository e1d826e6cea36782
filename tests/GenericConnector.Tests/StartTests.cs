/*
 * Checks that a launcher start opens the target list with the stored connections, and how errors
 * reach the screen. The error theory opens the edit page and then raises each exception through
 * Handle. It expects an alert on that same page, with the text mapped for that kind of error.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using GenericConnector.EditConnection.View;
using GenericConnector.ErrorHandling;
using GenericConnector.Localization;
using GenericConnector.SelectTarget.Model;
using RalviVik.Services.Http.Client;
using Android.Runtime;
using GenericConnector.TargetList.View;
using Xunit;

namespace GenericConnector.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public async Task LauncherIntentOpensTheTargetListWithTheStoredConnections()
        {
            await StoreAsync(Anna("Office"));

            var screen = Start();

            Assert.IsType<TargetListPage>(Phone.CurrentPage);
            Assert.Contains("Office | anna@" + Address, screen);
        }

        /// <summary>
        /// Each row pairs an exception with its expected alert text. A not-found error keeps its
        /// own message, HTTP 500 and a protocol violation map to localized strings, and the plain
        /// exception here maps to the unknown-error text.
        /// </summary>
        public static TheoryData<Exception, string> Errors => new TheoryData<Exception, string>
        {
            { new TargetNotFoundException("No target here.", true), "No target here." },
            { new HttpClientRequestException(HttpStatusCode.InternalServerError, null), StringResources.Http500 },
            { new WebException("bad reply", WebExceptionStatus.ServerProtocolViolation), StringResources.ServerProtocolViolation },
            { new InvalidOperationException("internal"), StringResources.UnknownError },
        };

        [Theory]
        [MemberData(nameof(Errors))]
        public void EveryKindOfErrorBecomesAnAlertOnTheCurrentPage(Exception error, string text)
        {
            Start();
            Tap("Add connection");

            // Handle is called outside any page, so the alert has to land on whichever page is
            // current. That is why the page type is checked afterwards.
            error.Handle();

            Assert.Contains("alert: " + StringResources.error_title + ": " + text, Phone.Screen);
            Assert.IsType<EditConnectionPage>(Phone.CurrentPage);
        }
    }
}
