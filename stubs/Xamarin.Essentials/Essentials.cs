// Stand-in for Xamarin.Essentials off a phone: only the members the app calls. The served package
// throws NotImplementedInReferenceAssemblyException for these outside Android and iOS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Settings kept in a file (one "key=value" a line), so that they last from one start to the
    /// next as on a phone. The file is PREFERENCES_FILE, else preferences.txt in the user's data
    /// folder.
    /// </summary>
    public static class Preferences
    {
        internal static readonly KeyValueFile Store = new KeyValueFile(() =>
            Environment.GetEnvironmentVariable("PREFERENCES_FILE") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRARERIX", "preferences.txt"));

        public static string Get(string key, string defaultValue) => Store.Get(key, defaultValue);

        public static void Set(string key, string value) => Store.Set(key, value);

        public static bool ContainsKey(string key) => Store.Get(key, null) != null;

        public static void Remove(string key) => Store.Set(key, null);
    }

    /// <summary>
    /// The phone's secure storage (keystore, keychain) is not here: its values are kept in a file of
    /// their own, securestorage.txt beside the preferences file.
    /// </summary>
    public static class SecureStorage
    {
        static readonly KeyValueFile file = new KeyValueFile(() =>
            Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Preferences.Store.FilePath)), "securestorage.txt"));

        public static Task<string> GetAsync(string key) => Task.FromResult(file.Get(key, null));

        public static Task SetAsync(string key, string value)
        {
            file.Set(key, value);
            return Task.CompletedTask;
        }
    }

    /// <summary>A file of "key=value" lines; setting null removes the key.</summary>
    class KeyValueFile
    {
        static readonly object sync = new object();
        readonly Func<string> path;

        public KeyValueFile(Func<string> path) => this.path = path;

        public string FilePath => path();

        public string Get(string key, string defaultValue)
        {
            lock (sync)
                return Read().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public void Set(string key, string value)
        {
            lock (sync)
            {
                var values = Read();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                File.WriteAllLines(FilePath, values.Select(v => v.Key + "=" + v.Value));
            }
        }

        Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int split = line.IndexOf('=');
                    if (split > 0)
                        values[line.Substring(0, split)] = line.Substring(split + 1);
                }
            return values;
        }
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double height, DisplayOrientation orientation)
        {
            Height = height;
            Orientation = orientation;
        }

        public double Height { get; }

        public DisplayOrientation Orientation { get; }
    }

    /// <summary>
    /// The phone's screen: upright, 1000 px high, unless the start chooses otherwise.
    /// </summary>
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1000, DisplayOrientation.Portrait);
    }
}
