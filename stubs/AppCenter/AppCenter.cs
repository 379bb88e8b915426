// Stand-in for the App Center SDK (AppCenter, Analytics, Crashes). The install id is made once
// per install and kept in the app's data folder; analytics events and reported errors are not
// sent anywhere: they are kept in memory and printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly object gate = new object();

        /// <summary>
        /// Callers on several threads at once get the same id.
        /// </summary>
        public static Task<Guid?> GetInstallIdAsync()
        {
            lock (gate)
            {
                var file = Path.Combine(FileSystem.AppDataDirectory, "appcenter.installid");
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(FileSystem.AppDataDirectory);
                    File.WriteAllText(file, Guid.NewGuid().ToString());
                }
                return Task.FromResult<Guid?>(Guid.Parse(File.ReadAllText(file)));
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static List<string> Events { get; } = new List<string>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var text = properties == null ? name : name + " " + string.Join(", ", properties);
            lock (Events)
                Events.Add(text);
            Console.WriteLine("analytics: " + text);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (Errors)
                Errors.Add(exception);
            Console.WriteLine("error: " + exception.Message);
        }
    }
}
