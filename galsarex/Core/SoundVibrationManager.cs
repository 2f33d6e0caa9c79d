/*
 * Declares ten abstract sound and vibration hooks for five events: activity reminder, start,
 * halfway, done and question start. Each event has an Internal and an External variant, and
 * subclasses implement them.
 */
using System.Timers;
using galsarex.Core;

namespace galsarex.Core
{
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
