/*
 * Stores string values by key, sending reads and writes to a NativeStorage once one is set and
 * otherwise to Application.Current.Properties. Load passes a fixed sentinel as the native default
 * and turns a returned sentinel into the caller's default. Without native storage, a missing
 * Application.Current makes Load return the default and makes Save do nothing. Clear removes the
 * key from both stores.
 */
using System;
using Xamarin.Forms;
namespace galsarex.Storage {

    /// <summary>
    /// Platform backend; Load must return the given default when the key has no saved value.
    /// </summary>
    public abstract class NativeStorage {

        public abstract string Load(string key, string defValue);
        public abstract void Save(string key, string value);
        public abstract void Clear(string key);
    }

    public class Storage {

        public static string Load(string key, string defValue = null) {
            if(nativeStorage != null) {
                // The sentinel is passed instead of defValue so that an unsaved key can be told
                // apart from a saved value.
                string value = nativeStorage.Load(key, androidDefaultValue);

                if(value == androidDefaultValue) { // No value was saved
                    return defValue;
                }
                return value;
            }
            
            if(Xamarin.Forms.Application.Current == null) {
                Console.WriteLine("Storage - >> Error in Load " + key + " <<  Application.Current == null. Returning the default value instead " + defValue);
                return defValue;
            }
            if(Xamarin.Forms.Application.Current.Properties.ContainsKey(key)) {
                // A stored value that is not a string comes back as null, through the as cast.
                return Xamarin.Forms.Application.Current.Properties[key] as string;
            } else {
                Console.WriteLine("Storage - Attempting to Load " + key + ", but nothing was saved. Returning the default value instead " + defValue);
                return defValue;
            }
        }

        public static void Save(string key, string value) {
            if(nativeStorage != null) {
                nativeStorage.Save(key, value);
                return;
            }

            if(Xamarin.Forms.Application.Current == null) {
                Console.WriteLine("Storage - >> Error in Save " + key + " <<  Application.Current == null. Aborting operation");
                return;
            }
            // The key is removed first because Add throws when the key already exists.
            if(Xamarin.Forms.Application.Current.Properties.ContainsKey(key)) {
                Xamarin.Forms.Application.Current.Properties.Remove(key);
            }
            Xamarin.Forms.Application.Current.Properties.Add(key, value);
        }

        /// <summary>
        /// Unlike Load and Save, this does not return after using native storage, so the key is
        /// also removed from the application properties.
        /// </summary>
        public static void Clear(string key) {
            if(nativeStorage != null) {
                nativeStorage.Clear(key);
            }

            if(Xamarin.Forms.Application.Current == null) {
                return;
            }
            if(Xamarin.Forms.Application.Current.Properties.ContainsKey(key)) {
                Xamarin.Forms.Application.Current.Properties.Remove(key);
            }
        }

        /// <summary>
        /// Returned by native Load only when nothing was saved; a value equal to this string would
        /// also read as missing.
        /// </summary>
        private static string                       androidDefaultValue = "daltavio.default.8hf23ho";
        private static NativeStorage                nativeStorage;

        /// <summary>
        /// May be called again; the new backend replaces the old one for every later call.
        /// </summary>
        public static void SetNativeStorage(NativeStorage newNativeStorage) {
            if(nativeStorage == null)
                Console.WriteLine("Storage - Native storage has been initialized");
            else
                Console.WriteLine("Storage - Native storage has been refreshed to a new version");
            nativeStorage                                               = newNativeStorage;
        }
    }
}
