/*
 * Checks how TimeManagerClient turns server failures into typed exceptions. Each test creates and
 * disposes its own AppOnDevice, points a client at its Url and awaits one call. That call must
 * throw NotAuthorizedException, NotFoundException or ApiException carrying the server's status and
 * message.
 */
using System.Threading.Tasks;
using TimeManagerWebClient;
using TimeManagerWebClient.Exceptions;
using Xunit;

namespace TimeAndAttendance.Tests
{
    /// <summary>
    /// The client's error mapping against the stand-in server.
    /// </summary>
    public class ClientTests
    {
        [Fact]
        public async Task AWrongKeyThrowsNotAuthorized()
        {
            using AppOnDevice aodApp = new AppOnDevice();
            // The other tests use Server.Data.ApiKey, so only the key differs here and the failure
            // is pinned on authorization.
            TimeManagerClient tmcClient = new TimeManagerClient { BaseUri = aodApp.Url, ApiKey = "wrong" };

            await Assert.ThrowsAsync<NotAuthorizedException>(() => tmcClient.ConfigGetAsync());
        }

        [Fact]
        public async Task AnUnknownCodeThrowsNotFound()
        {
            using AppOnDevice aodApp = new AppOnDevice();
            TimeManagerClient tmcClient = new TimeManagerClient { BaseUri = aodApp.Url, ApiKey = aodApp.Server.Data.ApiKey };

            NotFoundException nfeError = await Assert.ThrowsAsync<NotFoundException>(() => tmcClient.EmployeeLogOnByCodeAsync("9999"));
            Assert.Equal("Employee not found.", nfeError.Message);
        }

        [Fact]
        public async Task ARefusedActionThrowsWithTheServersMessage()
        {
            using AppOnDevice aodApp = new AppOnDevice();
            TimeManagerClient tmcClient = new TimeManagerClient { BaseUri = aodApp.Url, ApiKey = aodApp.Server.Data.ApiKey };

            // The expected text shows the refusal comes from the employee's state, so the client
            // must pass the BadRequest status and the server's wording through on ApiException
            // unchanged.
            ApiException aeError = await Assert.ThrowsAsync<ApiException>(() => tmcClient.ActionStartBreakAsync("Kiosk1", 1, null, null));
            Assert.Equal(System.Net.HttpStatusCode.BadRequest, aeError.Status);
            Assert.Equal("You must be on shift and not on a break to start a break.", aeError.Message);
        }
    }
}
