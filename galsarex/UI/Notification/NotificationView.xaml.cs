/*
 * Shows short in-app notifications for the activity schedule on the shared AppPage: done,
 * countdown to a start, halfway and reminder. Each On... method looks up the matching activity in
 * Phone.Instance.DaltavioSchedule, fills the title and description labels, makes the view visible,
 * sets the icon and arms a five-second closer; the countdown also steps its icon down once a
 * second. Both timers are System.Timers timers whose handlers run off the UI thread, and re-arming
 * either one first stops the earlier timer held in its field.
 */
using System;
using galsarex.Core;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Timers;
using common.Core;
using galsarex.translation;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Notification
{
    public partial class NotificationView : ContentView
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently created view.
        /// </summary>
        public static NotificationView Instance;
        AppPage appPage;

        string activityDoneText, halfwayText;

        /// <summary>
        /// Loaded once in the constructor and reused for every notification.
        /// </summary>
        Xamarin.Forms.ImageSource activityDone, countdown1, countdown2, countdown3, countdown4, countdown5, halfway, reminder;
        
        Timer notificationCloser, countdownTimer;

        public NotificationView(AppPage appPage)
        {
            Instance = this;
            this.appPage = appPage;

            InitializeComponent();

            SetupImageSources();
        }

        void SetupTextFields()
        {
            activityDoneText = AppResource.Notification_Done;
            halfwayText = AppResource.Notification_Halfway;
        }

        void SetupImageSources()
        {
            activityDone = ImageSource.FromFile("NotificationIcons/done.png");
            countdown1 = ImageSource.FromFile("NotificationIcons/countdown1.png");
            countdown2 = ImageSource.FromFile("NotificationIcons/countdown2.png");
            countdown3 = ImageSource.FromFile("NotificationIcons/countdown3.png");
            countdown4 = ImageSource.FromFile("NotificationIcons/countdown4.png");
            countdown5 = ImageSource.FromFile("NotificationIcons/countdown5.png");
            halfway = ImageSource.FromFile("NotificationIcons/halfway.png");
            reminder = ImageSource.FromFile("NotificationIcons/reminder.png");
        }

        public void OnActivityDone()
        {
            // Looks 10 seconds back: shown 3 seconds after an activity ends, it asks for the
            // activity running 7 seconds before that end, the one just finished; with none there
            // the title is left blank.
            var daltavioActivity = Phone.Instance.DaltavioSchedule.GetActivityByDateTime(DateTime.Now.AddSeconds(-10));
            if (daltavioActivity == null)
            {
                LabelNotificationActivity.Text = "";
            }
            else
            {
                LabelNotificationActivity.Text = daltavioActivity.Title;
            }

            LabelNotificationDescription.Text = AppResource.Notification_Done;
            
            appPage.ShowNotificationView();
            UpdateImageSource(activityDone);
            
            CloseNotificationInFiveSeconds();
            Console.WriteLine("NotificationView - Showing activity done notification at mark " + DateTime.Now);
        }

        public void OnActivityCountdown()
        {
            // Looks 10 seconds ahead, the reverse of OnActivityDone, so it finds the activity
            // about to start rather than the one still running.
            var daltavioActivity = Phone.Instance.DaltavioSchedule.GetActivityByDateTime(DateTime.Now.AddSeconds(10));
            if (daltavioActivity == null)
            {
                LabelNotificationActivity.Text = "";
            }
            else
            {
                LabelNotificationActivity.Text = daltavioActivity.Title;
            }

            LabelNotificationDescription.Text = AppResource.Notification_Start;
            
            appPage.ShowNotificationView();
            // The icon starts at 5 and RunCountdown steps it to 4, 3, 2 and 1 at 1, 2, 3 and 4
            // seconds; the closer armed next hides the view at 5 seconds, one second after 1
            // appears.
            UpdateImageSource(countdown5);
            RunCountdown();
            
            CloseNotificationInFiveSeconds();
            Console.WriteLine("NotificationView - Showing countdown notification at mark " + DateTime.Now);
        }

        public void OnActivityHalfway()
        {
            // The current activity is the one halfway through; with no current activity the title
            // is left blank.
            var daltavioActivity = Phone.Instance.DaltavioSchedule.GetCurrentActivity();
            if (daltavioActivity == null)
            {
                LabelNotificationActivity.Text = "";
            }
            else
            {
                LabelNotificationActivity.Text = daltavioActivity.Title;
            }

            LabelNotificationDescription.Text = AppResource.Notification_Halfway;
            
            appPage.ShowNotificationView();
            UpdateImageSource(halfway);
            
            CloseNotificationInFiveSeconds();
            Console.WriteLine("NotificationView - Showing halfway notification at mark " + DateTime.Now);
        }

        public void OnActivityReminder()
        {
            // Named after the next activity in the schedule, the one the reminder points to.
            var daltavioActivity = Phone.Instance.DaltavioSchedule.GetNextActivity();
            if (daltavioActivity == null)
            {
                LabelNotificationActivity.Text = "";
            }
            else
            {
                LabelNotificationActivity.Text = daltavioActivity.Title;
            }

            LabelNotificationDescription.Text = AppResource.Notification_Reminder;
            
            appPage.ShowNotificationView();
            UpdateImageSource(reminder); 

            CloseNotificationInFiveSeconds();
            Console.WriteLine("NotificationView - Show reminder notification at mark " + DateTime.Now);
        }

        void CloseNotificationInFiveSeconds()
        {
            // Stopping the earlier closer restarts the five seconds for each new notification: one
            // shown at 0 s and another at 3 s stays open until 8 s, not 5 s.
            if (notificationCloser != null)
            {
                notificationCloser.Stop();
                notificationCloser = null;
            }

            notificationCloser = new Timer();
            notificationCloser.Interval = 5000;
            // System.Timers raises Elapsed on a pool thread, so this closes on the main thread,
            // where the notifications are shown: a closer that fires as the next notification
            // shows (a done 5 seconds before the next start) is no longer the current one and
            // leaves it open.
            notificationCloser.Elapsed += (sender, e) => Device.BeginInvokeOnMainThread(() =>
            {
                if (sender == notificationCloser)
                {
                    Console.WriteLine("NotificationView - Closing Notification View");
                    appPage.HideNotificationView();
                    notificationCloser.Stop();
                    notificationCloser = null;
                }
            });

            notificationCloser.Start();
        }

        void RunCountdown()
        {
            if (countdownTimer != null)
            {
                countdownTimer.Stop();
                countdownTimer = null;
            }

            countdownTimer = new Timer();
            countdownTimer.Interval = 1000;
            // A local captured by this tick handler, so each RunCountdown call counts from its own
            // 4 and a restart is not affected by the old count.
            int countdown = 4;

            countdownTimer.Elapsed += (sender, e) =>
            {
                if (countdown == 4) UpdateImageSource(countdown4);
                if (countdown == 3) UpdateImageSource(countdown3);
                if (countdown == 2) UpdateImageSource(countdown2);
                if (countdown == 1)
                {
                    UpdateImageSource(countdown1);
                    // This tick's own timer stops, not a newer countdown's.
                    ((Timer)sender).Stop();
                    ((Timer)sender).Dispose();
                    if (sender == countdownTimer)
                        countdownTimer = null;
                }

                // After the tick that shows 1 the count reaches 0, so no branch matches even if
                // another tick fires.
                countdown--;
            };

            countdownTimer.Start();
        }

        void UpdateImageSource(ImageSource source)
        {
            // Posted to the main thread because the countdown's timer handler calls this from a
            // pool thread, and Xamarin.Forms views must be changed on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                ImageNotificationIcon.Source = source;
            });
        }

        /// <summary>
        /// Hides the view on the main thread but leaves any armed closer running; when that closer
        /// fires it hides the already hidden view again.
        /// </summary>
        public void ClosingNotification()
        {
            Console.WriteLine("NotificationView - Closing Notification View");
            Device.BeginInvokeOnMainThread(() =>
            {
                appPage.HideNotificationView();
            });
        }

        void OnNotificaitonIconClicked(object sender, System.EventArgs args)
        {
            ClosingNotification();
        }
    }
}
