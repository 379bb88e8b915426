using System;

namespace ElvaRa.Helpers
{
    public static class AppResources
    {
        /// <summary>
        /// The hospital web API's address, without a trailing slash. The BRGAPI environment
        /// variable sets it; by default it is the API on this machine.
        /// </summary>
        public static string BRGAPI => Environment.GetEnvironmentVariable("BRGAPI") ?? "http://localhost:5080";
    }
}
