// Stand-in for Xamarin.Essentials, whose only build for this framework is a reference assembly
// whose device calls throw. It holds what a phone would answer (network state, GPS fix) as
// settings that a run or a test sets, and keeps Preferences and SecureStorage in files of the
// app's data folder, so they last across runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// The phone's network state, a setting of the stand-in.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Unknown;
    }

    public static class FileSystem
    {
        /// <summary>
        /// The app's own data folder. It defaults to a folder named after the running program in
        /// the user's local data folder.
        /// </summary>
        public static string AppDataDirectory { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            Assembly.GetEntryAssembly()?.GetName().Name ?? "app");
    }

    /// <summary>
    /// A string map kept as JSON in one file of the app's data folder, read again on every call
    /// so that a changed data folder is followed at once.
    /// </summary>
    internal class KeyValueFile
    {
        private static readonly object gate = new object();
        private readonly string name;

        public KeyValueFile(string name)
        {
            this.name = name;
        }

        private string FilePath => Path.Combine(FileSystem.AppDataDirectory, name);

        public string Get(string key)
        {
            lock (gate)
            {
                return Read().TryGetValue(key, out var value) ? value : null;
            }
        }

        public void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Read();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(FileSystem.AppDataDirectory);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        private Dictionary<string, string> Read()
        {
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }
    }
}
