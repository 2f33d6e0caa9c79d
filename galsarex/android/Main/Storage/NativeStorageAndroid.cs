/*
 * Stores string settings in the application context's default shared preferences; the context
 * passed to the constructor is ignored. Load returns defValue when the key is absent. Save removes
 * the key and then writes it in two separate Apply edits, and Clear removes a key only if it is
 * present.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Preferences;
using common.Storage;
using galsarex.Core;
using galsarex.Storage;
using static Android.Preferences.PreferenceManager;
using Application = Android.App.Application;

namespace galsarex.android.Main.Storage
{
    class NativeStorageAndroid : NativeStorage
    {
        public NativeStorageAndroid(Context context)
        {
        }

        /// <summary>
        /// A stored value of a type other than string makes GetString throw.
        /// </summary>
        public override string Load(string key, string defValue)
        {
            var appData = GetDefaultSharedPreferences(Application.Context);

            if (appData.Contains(key))
            {
                return appData.GetString(key, defValue);
            }

            return defValue;
        }

        public override void Save(string key, string value)
        {
            var appData = GetDefaultSharedPreferences(Application.Context);

            if(appData.Contains(key))
            {
                appData.Edit().Remove(key).Apply();
            }

            appData.Edit().PutString(key, value).Apply();
        }

        public override void Clear(string key)
        {
            var appData = GetDefaultSharedPreferences(Application.Context);

            if (appData.Contains(key))
            {
                appData.Edit().Remove(key).Apply();
            }
        }
    }
}
