/*
 * Resolves a DaltavioIcon to an ImageSource by checking sources from fastest to slowest. GetImage
 * checks an in-memory cache, then local files known to IconPathManager, then image bytes in the
 * repository. AssignImage and GetImageAndId skip the cache. When nothing is local and the icon has
 * a URL, they start a background download through WebApiManager and return the path-based source
 * as a fallback. A single instance is created lazily.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using common.Core;
using Xamarin.Forms;

namespace galsarex.Core
{
    class IconManager
    {
        // Singleton
        static IconManager instance;

        /// <summary>
        /// Only GetImage fills this cache. Keys are icon ids, with "_compressed" appended for
        /// compressed entries.
        /// </summary>
        Dictionary<string, ImageSource> imageSources = new Dictionary<string, ImageSource>();

        IconManager()
        {
            instance = this;
        }

        public static IconManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IconManager();
                }
                return instance;
            }
        }

        public ImageSource AssignImage(DaltavioIcon icon)
        {
            var iconId = icon.IconId;

            // Load the image path for the derived image's path.
            var fetchedImagePath = Phone.Instance.IconPathManager.FetchIconPath(iconId);

            // A local file found through IconPathManager wins. Otherwise the path fetched above is
            // still used as the final fallback source.
            if (Phone.Instance.IconPathManager.IconStoredLocally(iconId))
            {
                return ImageSource.FromFile(fetchedImagePath);
            }

            // Try load image to see if it exists
            var imageBytes = Storage.RepositoryPhone.Instance.LoadImageAsBytes(iconId);

            // Null means the repository holds no bytes for this id. The lambda opens a new
            // MemoryStream over the same array each time the source is read.
            if(imageBytes != null)
            {
                Console.WriteLine("IconManager - user icon was stored locally and loaded");
                return ImageSource.FromStream(() => {
                    return new System.IO.MemoryStream(imageBytes);
                });
            }
            else
            {
                Console.WriteLine("IconManager - new user icon detected. Attempting fetching it from url");
            }


            // If the icon is not stored locally, we need to fetch it from the web server.
            var url = icon.Url;
            if (icon.Url == null || icon.Url.Equals(""))
            {
                Console.WriteLine("IconManager - iconId " + iconId + " was not stored locally, and does not carry an URL. Default icon returned (should never happen)");
            }
            else
            {
                // The download is not awaited, so this call returns the fallback right away and
                // never returns the downloaded image itself; the 15 is the timeout in seconds.
                Task.Run(
                    async () => await Phone.Instance.WebApiManager.GetImage(url, iconId, 15 /* Timeout in seconds */)
                );
            }

            // We return the path of the non-loaded icon, to have some kind of fallback
            return ImageSource.FromFile(fetchedImagePath);
        }




        // Extra method to handle local and remote images
        public Tuple<ImageSource, String> GetImageAndId(DaltavioIcon icon, Boolean compressed)
        {
            var iconId = icon.IconId;

            // Load the image path for the derived image's path.
            string fetchedImagePath;
            // compressed only chooses which path is fetched; the local-file check and the
            // repository lookup use the same iconId either way.
            if (compressed)
            {
                fetchedImagePath = Phone.Instance.IconPathManager.FetchIconPathCompressed(iconId);
            }
            else
            {
                fetchedImagePath = Phone.Instance.IconPathManager.FetchIconPath(iconId);
            }

            if (Phone.Instance.IconPathManager.IconStoredLocally(iconId))
            {
                return Tuple.Create(ImageSource.FromFile(fetchedImagePath), iconId);
            }

            // Try load image to see if it exists
            var imageBytes = Storage.RepositoryPhone.Instance.LoadImageAsBytes(iconId);

            if (imageBytes != null)
            {
                Console.WriteLine("IconManager - user icon was stored locally and loaded");
                return Tuple.Create<ImageSource, String>(ImageSource.FromStream(() => {
                    return new System.IO.MemoryStream(imageBytes);
                }), iconId);
            }
            else
            {
                Console.WriteLine("IconManager - new user icon detected. Attempting fetching it from url");
            }

            // When nothing local was found, the returned id is "default" instead of iconId,
            // whether or not a download was started.
            var url = icon.Url;
            if (icon.Url == null || icon.Url.Equals(""))
            {
                Console.WriteLine("IconManager - iconId " + iconId + " was not stored locally, and does not carry an URL. Default icon returned (should never happen)");
            }
            else
            {
                Task.Run(
                    async () => await Phone.Instance.WebApiManager.GetImage(url, iconId, 15 /* Timeout in seconds */)
                );
            }

            // We return the path of the non-loaded icon, to have some kind of fallback
            return Tuple.Create<ImageSource, String>(ImageSource.FromFile(fetchedImagePath), "default");
        }



        /// <summary>
        /// Checks the same sources as GetImage, but only for presence, in this order: compressed
        /// cache entry, plain cache entry, repository, local files. A plain cache entry also counts
        /// for a compressed request.
        /// </summary>
        public Boolean HasImage(String iconId, Boolean compressed)
        {
            if(compressed && imageSources.ContainsKey(iconId + "_compressed")) { return true; }
            if (imageSources.ContainsKey(iconId)) { return true; }
            if (Phone.Instance.Repository.HasImage(iconId)) { return true; }
            if (Phone.Instance.IconPathManager.IconStoredLocally(iconId)) { return true; }
            return false;
        }

        ImageSource GetImageFromDict(String iconId, Boolean compressed)
        {
            // A compressed request falls back to the plain entry, so id "a7" first tries
            // "a7_compressed" and then "a7".
            if (compressed && imageSources.ContainsKey(iconId + "_compressed")) { return imageSources[iconId + "_compressed"]; }
            if (imageSources.ContainsKey(iconId)) { return imageSources[iconId]; }
            return null;
        }

        void SaveImageToDict(String iconId, ImageSource imageSource, Boolean compressed)
        {
            if (compressed) { iconId = iconId + "_compressed"; }
            // The first stored source wins; a later save under the same key is ignored rather than
            // throwing.
            if (!imageSources.ContainsKey(iconId)) { imageSources.Add(iconId, imageSource); }
        }

        public ImageSource GetImage(DaltavioIcon icon, Boolean compressed)
        {
            var iconId = icon.IconId;

            // If previously set, return it
            var imageFromDict = GetImageFromDict(iconId, compressed);
            if (imageFromDict != null) {
                return imageFromDict; 
            }

            // Load the image path for the derived image's path.
            string fetchedImagePath;
            if (compressed)
            {
                fetchedImagePath = Phone.Instance.IconPathManager.FetchIconPathCompressed(iconId);
            }
            else
            {
                fetchedImagePath = Phone.Instance.IconPathManager.FetchIconPath(iconId);
            }

            // Default behaviour - load from disk
            if (Phone.Instance.IconPathManager.IconStoredLocally(iconId))
            {
                var imgSource = ImageSource.FromFile(fetchedImagePath);
                SaveImageToDict(iconId, imgSource, compressed);
                return imgSource;
                
            }

            // Try load image from the repository
            if (Phone.Instance.Repository.HasImage(iconId))
            {
                // Repository images are cached under the plain id, so a later compressed request
                // for the same icon gets them through the fallback in GetImageFromDict.
                var imageAsArray = Phone.Instance.Repository.LoadImageAsBytes(iconId);
                var imgSource = ImageSource.FromStream(() => {
                    return new System.IO.MemoryStream(imageAsArray);
                });
                SaveImageToDict(iconId, imgSource, false);
                return imgSource;
            }

            // Unlike the other two lookups, GetImage starts no download and returns null when
            // nothing is local, so callers must handle a null source.
            return null;
        }

    }
}
