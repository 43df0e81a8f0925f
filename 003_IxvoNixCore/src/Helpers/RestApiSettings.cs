namespace IxvoNix.Core.Helpers
{
    /// <summary>
    /// Addresses on the server that first login stored in SettingsHelper.WebService. RestUrl takes
    /// the route as {0}.
    /// </summary>
    public static class RestApiSettings
    {
        public static string RestUrl => SettingsHelper.WebService + "/api/{0}";
        public static string ProxyUrl => SettingsHelper.WebService + "/confighub";
    }
}
