/*
 * Stores string settings in Android shared preferences through a single process-wide instance
 * indexed by key. The constants name the keys that other code uses, such as the per-install device
 * identifier.
 */
using System;
using Android.App;
using Android.Content;
using System.Reflection;

namespace Mirebex.BusinessLogic
{
    public sealed class DeviceSettings
    {
        public const String UniqueDeviceId = "UniqueDeviceId";
        public const String Username = "Username";
        public const String PushToken = "PushToken";
        public const String SavedPassword = "SavedPassword";
        public const String RememberMe = "RememberMe";
        public const String EnableLocation = "EnableLocation";
        public const string SystemUserId = "SystemUserId";
        public const string AccidentScene = "AccidentScene";

        /// <summary>
        /// Created on first access to Instance.
        /// </summary>
        private static DeviceSettings _instance;

        private DeviceSettings () { }

        public static DeviceSettings Instance
        {
            get 
            {
                return _instance ?? (_instance = new DeviceSettings());
            }
        }

        public String this [String key]
        {
            get
            {      		
                // The preferences file is named after the executing assembly and opened privately,
                // so the getter and setter share one store. A missing key yields an empty string,
                // not null.
                var preferences = Application.Context.GetSharedPreferences(Assembly.GetExecutingAssembly().GetName().Name, FileCreationMode.Private);
                return preferences.GetString(key, string.Empty);
            }
            set
            {
                var prefs = Application.Context.GetSharedPreferences(Assembly.GetExecutingAssembly().GetName().Name, FileCreationMode.Private);
                var prefEditor = prefs.Edit();
                prefEditor.Remove(key);
                prefEditor.PutString(key, value);
                // Commit writes synchronously before the setter returns, so a read right after it
                // sees the new value.
                prefEditor.Commit();
            }
        }
    }
}
