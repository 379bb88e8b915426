// Stand-in for Xamarin.Essentials' Preferences and SecureStorage: both keep their values in files
// of the app's data folder (SecureStorage without the device's encryption).
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly KeyValueFile store = new KeyValueFile("preferences.json");

        public static string Get(string key, string defaultValue) => store.Get(key) ?? defaultValue;

        public static int Get(string key, int defaultValue) => Read(key, defaultValue);

        public static double Get(string key, double defaultValue) => Read(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);

        public static void Set(string key, string value) => store.Set(key, value);

        public static void Set(string key, int value) => Write(key, value);

        public static void Set(string key, double value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value);

        public static void Remove(string key) => store.Set(key, null);

        private static T Read<T>(string key, T defaultValue) where T : IConvertible
        {
            var text = store.Get(key);
            return text == null ? defaultValue : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        private static void Write<T>(string key, T value) where T : IConvertible
        {
            store.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
    }

    public static class SecureStorage
    {
        private static readonly KeyValueFile store = new KeyValueFile("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));

        /// <summary>
        /// A null value or empty key is passed straight to the file here, whereas
        /// Xamarin.Essentials' SecureStorage.SetAsync throws ArgumentNullException for them.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            store.Set(key, value);
            return Task.CompletedTask;
        }
    }
}
