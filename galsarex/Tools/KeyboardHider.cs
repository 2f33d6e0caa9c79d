/*
 * Hides the on-screen keyboard through a platform subclass registered with SetKeyboardHider; with
 * none registered, HideKeyboard does nothing.
 */
using System;

namespace galsarex.Tools
{
    public abstract class KeyboardHider
    {
        public static KeyboardHider Instance;
        public abstract void HideKeyboardNatively();

        public static void SetKeyboardHider(KeyboardHider keyboardHider) {
            Instance = keyboardHider;
        }

        public static void HideKeyboard()
        {
            if (Instance == null)
            {
                return;
            }

            // Any exception from the native call is logged and not passed on to the caller.
            try
            {
                Instance.HideKeyboardNatively();
            }
            catch (Exception ex)
            {
                Console.WriteLine("KeyboardHider - Failed to hide keyboard with exception " + ex);
            }
        }
    }

}
