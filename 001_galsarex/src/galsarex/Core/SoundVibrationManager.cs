using System.Timers;
using Android.Media;
using Android.Runtime;
using Android.OS;
using Android.Views;
using Android.Content;
using galsarex.Core;

using Android.Net;
using Android.Support.V4.Media.Session;
using static Android.Support.V4.Media.MediaDescriptionCompat;
using static Android.Support.V4.Media.Session.MediaSessionCompat;
using static Android.Support.V4.Media.MediaMetadataCompat;
using Android.Support.V4.Media;
using galsarex.Android.Core.Vibration;
using galsarex.Resources;

namespace galsarex.Core
{
    /// <summary>
    /// Each event has an Internal and an External variant; subclasses provide both sets of sound
    /// and vibration behaviour.
    /// </summary>
    abstract class SoundVibrationManager
    {
        public abstract void OnActivityReminderInternal();
        public abstract void OnActivityStartInternal();
        public abstract void OnActivityHalfwayInternal();
        public abstract void OnActivityDoneInternal();
        public abstract void OnQuestionStartInternal();

        public abstract void OnActivityReminderExternal();
        public abstract void OnActivityStartExternal();
        public abstract void OnActivityHalfwayExternal();
        public abstract void OnActivityDoneExternal();
        public abstract void OnQuestionStartExternal();

    }
}
