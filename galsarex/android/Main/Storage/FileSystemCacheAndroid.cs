/*
 * Keeps byte arrays as Base64 strings in the default shared preferences, keyed by file name, in
 * place of real files. Reads and writes share one static lock, and Apply saves to disk
 * asynchronously. Reading a missing name decodes an empty string to an empty array.
 */
using System;
using System.Linq;
using System.Text;
using Android.Content;
using common.Storage;
using Plugin.Settings;
using static Android.Preferences.PreferenceManager;
using Environment = System.Environment;

namespace galsarex.android.Main.Storage
{
    class FileSystemCacheAndroid : IFileSystemCache
    {
        /// <summary>
        /// Static, so all instances share it; Exists does not take it.
        /// </summary>
        static object filelock = new object();

        Context context;
        public FileSystemCacheAndroid(Context context)
        {
            this.context = context;
        }

        public bool Exists(string filename)
        {
            return GetDefaultSharedPreferences(context).Contains(filename);
        }

        public byte[] ReadBytes(string filename)
        {
            lock (filelock)
            {
                string b64 = GetDefaultSharedPreferences(context).GetString(filename, "");
                return Android.Util.Base64.Decode(b64, Android.Util.Base64Flags.Default);
            }
        }

        public void WriteBytes(string filename, byte[] bytes)
        {
            string b64 = Android.Util.Base64.EncodeToString(bytes, Android.Util.Base64Flags.Default);

            lock (filelock)
            {
                GetDefaultSharedPreferences(context).Edit().PutString(filename, b64).Apply();
            }
        }
    }
}
