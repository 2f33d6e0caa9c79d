/*
 * Hides the soft keyboard for the stored context. It acts only when the input method service is
 * found and the context is an Activity, and then clears focus from the window's root view.
 */
using Android.App;
using Android.Content;
using Android.OS;
using galsarex.Tools;
using Android.Views.InputMethods;

namespace galsarex.android.Main.Tools
{
    class KeyboardHiderAndroid : KeyboardHider
    {
        private Context context;

        public KeyboardHiderAndroid(Context context)
        {
            this.context = context;
        }

        public override void HideKeyboardNatively()
        {
            InputMethodManager inputManager =  this.context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            IBinder binder;
            if (inputManager != null)
                if (context is Activity)
                {
                    Activity activity = context as Activity;
                    // This is the window token of the focused view, or null when no view has
                    // focus.
                    binder = activity.CurrentFocus?.WindowToken;
                    inputManager.HideSoftInputFromWindow(binder, HideSoftInputFlags.None);
                    activity.Window.DecorView.ClearFocus();
                }
        }
    }
}
