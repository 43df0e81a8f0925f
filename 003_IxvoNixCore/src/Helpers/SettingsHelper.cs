/*
 * Every property goes through Get or Set, and both read the whole JSON file into a string
 * dictionary. Set writes the file back with one key changed. Values are stored as
 * invariant-culture strings and converted back to the property's type on reading, so a missing key
 * or a null value yields the property's default. Both lock on the type, so writes in this process
 * don't lose each other's keys.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace IxvoNix.Core.Helpers
{
    /// <summary>
    /// The app's settings, kept as a JSON file in its private storage (the personal folder), so
    /// they last across restarts. The file is read again on every access.
    /// </summary>
    public static class SettingsHelper
    {
        /// <summary>
        /// SpecialFolderOption.Create makes the folder if it is missing.
        /// </summary>
        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "IxvoNix.settings.json");

        /// <summary>
        /// The defaults apply until a value is set; on a new install SoundName reads "Default" and
        /// VibrateDuration reads 2.
        /// </summary>
        public static string AuthToken { get => Get(nameof(AuthToken), ""); set => Set(nameof(AuthToken), value); }
        public static bool IsAuthenticated { get => Get(nameof(IsAuthenticated), false); set => Set(nameof(IsAuthenticated), value); }
        public static bool FirstUse { get => Get(nameof(FirstUse), true); set => Set(nameof(FirstUse), value); }
        public static string WebService { get => Get(nameof(WebService), ""); set => Set(nameof(WebService), value); }
        public static string PlacesService { get => Get(nameof(PlacesService), ""); set => Set(nameof(PlacesService), value); }
        public static string DbFilePath { get => Get(nameof(DbFilePath), ""); set => Set(nameof(DbFilePath), value); }
        public static string HubName { get => Get(nameof(HubName), ""); set => Set(nameof(HubName), value); }
        public static string HubConnection { get => Get(nameof(HubConnection), ""); set => Set(nameof(HubConnection), value); }
        public static string TwlioNumber { get => Get(nameof(TwlioNumber), ""); set => Set(nameof(TwlioNumber), value); }
        public static string ClientId { get => Get(nameof(ClientId), ""); set => Set(nameof(ClientId), value); }
        public static int DeviceId { get => Get(nameof(DeviceId), 0); set => Set(nameof(DeviceId), value); }
        public static string DeviceName { get => Get(nameof(DeviceName), ""); set => Set(nameof(DeviceName), value); }
        public static int FlicEvent { get => Get(nameof(FlicEvent), 0); set => Set(nameof(FlicEvent), value); }
        public static bool BeaconsEnabled { get => Get(nameof(BeaconsEnabled), false); set => Set(nameof(BeaconsEnabled), value); }
        public static string FcmToken { get => Get(nameof(FcmToken), ""); set => Set(nameof(FcmToken), value); }
        public static bool SoundEnabled { get => Get(nameof(SoundEnabled), true); set => Set(nameof(SoundEnabled), value); }
        public static string SoundUri { get => Get(nameof(SoundUri), ""); set => Set(nameof(SoundUri), value); }
        public static string SoundName { get => Get(nameof(SoundName), "Default"); set => Set(nameof(SoundName), value); }
        public static bool VibrationEnabled { get => Get(nameof(VibrationEnabled), true); set => Set(nameof(VibrationEnabled), value); }
        public static int VibrateDuration { get => Get(nameof(VibrateDuration), 2); set => Set(nameof(VibrateDuration), value); }

        // The Flic app credentials are fixed for the app.
        public static string FlicAppId => "ixvonix-android";
        public static string FlicAppSecret => "ixvonix-flic-secret";
        public static string FlicAppName => "IxvoNix";

        /// <summary>
        /// A stored "17" for DeviceId converts back to the int 17. Stored text that can't convert
        /// to T throws here.
        /// </summary>
        private static T Get<T>(string key, T defaultValue)
        {
            return Load().TryGetValue(key, out var value) && value != null
                ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
        }

        /// <summary>
        /// A null value is kept as a null entry, which Get then reads as the default.
        /// </summary>
        private static void Set<T>(string key, T value)
        {
            // The lock spans the read, the change and the write, so two setters can't each write
            // back a dictionary missing the other's key.
            lock (typeof(SettingsHelper))
            {
                var settings = Load();
                settings[key] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
                // The whole file is rewritten on each set.
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(settings));
            }
        }

        /// <summary>
        /// A missing file gives an empty dictionary, so every property reads its default.
        /// </summary>
        private static Dictionary<string, string> Load()
        {
            lock (typeof(SettingsHelper))
            {
                return File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, string>();
            }
        }
    }
}
