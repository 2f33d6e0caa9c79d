/*
 * Resolves a DaltavioIcon to an Android Drawable and caches each result per icon id and size
 * variant for the life of the single instance. Lookup tries the cache first, then a drawable
 * resource whose name IconPathManager supplies, then image bytes from RepositoryPhone decoded into
 * a bitmap. If none of these succeed it falls back to a grey resource, which is not cached.
 * HasDrawable checks the same two sources without loading anything.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content.Res;
using common.Core;
using galsarex.Storage;
using Xamarin.Forms;

namespace galsarex.android.Main.Core
{
    class IconManagerAndroid
    {
        private static IconManagerAndroid instance;

        /// <summary>
        /// Created on first call; the drawable cache lives on this one instance.
        /// </summary>
        public static IconManagerAndroid Instance()
        {
            if (instance == null)
            {
                instance = new IconManagerAndroid();
            }

            return instance;
        }

        // We store the different drawables in a dictionary for performance
        private Dictionary<string, Drawable> drawables = new Dictionary<string, Drawable>();
        
        public Drawable GetDrawableCompressed(DaltavioIcon icon)
        {
            return GetDrawable(icon, true);
        }
        
        public Drawable GetDrawable(DaltavioIcon icon)
        {
            return GetDrawable(icon, false);
        }
        
        private Drawable GetDrawable(DaltavioIcon icon, bool compressed)
        {
            // First try to load it from resource. If it doesn't exist load it dynamically.
            // https://forums.xamarin.com/discussion/30141/loading-drawable-from-a-directory-path/p2
            // https://developer.xamarin.com/api/member/Android.Content.Res.Resources.GetIdentifier(System.String,%20System.String,%20System.String)/
            Context context = Android.App.Application.Context;

            // The key separates size variants. An id "x" caches as "x" for the full icon and
            // "x_compressed" for the compressed one.
            string iconId = icon.IconId;
            string key = iconId;
            if (compressed)
            {
                key += "_compressed";
            }

            if (drawables.ContainsKey(key))
            {
                return drawables[key];
            }
            else if (Phone.Instance.IconPathManager.IconStoredLocally(iconId))
            {
                // The filename is used as a drawable resource name within the package, not as a
                // file path.
                string filename;
                if (compressed)
                {
                    filename = Phone.Instance.IconPathManager.FetchIconFilenameCompressed(iconId);
                }
                else
                {
                    filename = Phone.Instance.IconPathManager.FetchIconFilename(iconId);
                }

                // The result is cached under the key whatever LoadDrawable returns.
                Drawable drawable = LoadDrawable(context, filename);
                drawables[key] = drawable;
                return drawable;
            }
            else if (RepositoryPhone.Instance.HasImage(iconId))
            {
                // The stored bytes are decoded into a Bitmap and wrapped with the app resources.
                byte[] imageAsBytes = RepositoryPhone.Instance.LoadImageAsBytes(iconId);
                Drawable drawable = new BitmapDrawable(context.Resources, BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length));
                drawables[key] = drawable;
                return drawable;
            }
            else
            {
                // The fallback is not cached, so the next call for this icon tries every source
                // again.
                return LoadDrawable(context, "activity_grey_compressed");
            }
        }
        
        /// <summary>
        /// Loads the same grey resource the lookup uses as its fallback.
        /// </summary>
        public Drawable GetDefaultDrawable()
        {
            Context context = Android.App.Application.Context;
            return LoadDrawable(context, "activity_grey_compressed");
        }
        
        /// <summary>
        /// GetIdentifier looks up the name at run time in the package's drawable resources.
        /// </summary>
        private Drawable LoadDrawable(Context context, string filename)
        {
            return ResourcesCompat.GetDrawable(context.Resources,
                context.Resources.GetIdentifier(filename, "drawable", context.PackageName),
                null);
        }

        /// <summary>
        /// True when either source has the icon; the grey fallback does not count.
        /// </summary>
        public bool HasDrawable(DaltavioIcon icon)
        {
            string iconId = icon.IconId;
            return Phone.Instance.IconPathManager.IconStoredLocally(iconId) || RepositoryPhone.Instance.HasImage(iconId);
        }

        /// <summary>
        /// Same check as the overload above, but takes the id directly.
        /// </summary>
        public bool HasDrawable(string iconId)
        {
            return Phone.Instance.IconPathManager.IconStoredLocally(iconId) || RepositoryPhone.Instance.HasImage(iconId);
        }

    }
}
