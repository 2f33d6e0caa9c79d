/*
 * Turns an emoji name into an image through a platform-specific NativeEmojiLoader that must first
 * be registered with SetNativeEmojiLoader. Until then LoadEmoji logs and returns null, and Prepare
 * does nothing.
 */
using Xamarin.Forms;

using AppResource = galsarex.translation.AppResource;

namespace galsarex.Tools
{
    class EmojiLoader
    {
        public abstract class NativeEmojiLoader
        {
            public abstract bool FileExists(string filename);
            public abstract ImageSource GetImage(string filename);
            public abstract void Prepare();
        }

        private static NativeEmojiLoader nativeEmojiLoader;
        public static void Prepare() {
            // Preparation runs only on Android, which is also the only platform that loads images
            // through the native loader.
            if (Phone.Instance.IsAndroid() && nativeEmojiLoader != null) {
                nativeEmojiLoader.Prepare();
            }
        }

        public static ImageSource LoadEmoji(string name) {
            if (nativeEmojiLoader == null) {
                System.Console.WriteLine("EmojiLoader - >> ERROR << - Current File Checker is null. Returning null");
                return null;
            }
            // Names that are null or do not start with "emoji" in any letter case yield null
            // without a log line.
            if (name == null || !name.StartsWith("emoji", System.StringComparison.OrdinalIgnoreCase)) {
                return null;
            }

            // For example "emoji-smile" becomes "emoji_smile.png", and on iPhone
            // "EmojiIcons/emoji_smile.png".
            string filename = name.Replace("-", "_") + ".png";
            if (Phone.Instance.IsIPhone()) {
                filename = "EmojiIcons/" + filename;
            }

            // Existence is checked with the full prefixed name; on platforms other than Android
            // the image comes from ImageSource.FromFile.
            if (nativeEmojiLoader.FileExists(filename)) {
                if (Phone.Instance.IsAndroid()) {
                    return nativeEmojiLoader.GetImage(filename);
                }
                return ImageSource.FromFile(filename);
            }
            System.Console.WriteLine("EmojiLoader - File did not exist for icon name " + name);
            return null;
        }

        public static void SetNativeEmojiLoader(NativeEmojiLoader emojiLoader) {
            nativeEmojiLoader = emojiLoader;

        }

    }
}
