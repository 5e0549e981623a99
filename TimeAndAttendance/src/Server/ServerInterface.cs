using TimeManagerWebClient;

namespace TimeAndAttendance.Server
{
    /// <summary>
    /// Holds the one API client every view model calls, pointed at the saved server settings.
    /// </summary>
    public static class ServerInterface
    {
        public static TimeManagerClient Api { get; private set; }

        public static void Init()
        {
            Api = new TimeManagerClient();
            Api.BaseUri = AppSettings.ApiUri;
            Api.ApiKey = AppSettings.ApiKey;
        }
    }
}
