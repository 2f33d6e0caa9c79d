/*
 * Last onboarding step: the user picks one of three premade routines, and the view asks the server
 * to create that schedule, switches the main menu to today's schedule and closes onboarding. The
 * three tap handlers differ only in the routine they pass to OnPremadeSchedule, which does all the
 * work. Navigation and closing happen straight away, without waiting for the server call.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Threading.Tasks;

using galsarex.UI.Banner;
using galsarex.HttpCalls;
using galsarex.Core;

using galsarex.translation;

using galsarex.UI.Menu;

namespace galsarex.UI.Onboarding
{
    public partial class OnboardingLastView : ContentView
    {
        /// <summary>
        /// The owning page, kept so this last step can close onboarding through HideOnboardingPage.
        /// </summary>
        private OnboardingPage onboardingPage;

        public OnboardingLastView(OnboardingPage onboardingPage)
        {
            this.onboardingPage = onboardingPage;

            InitializeComponent();

            HeaderLabel.Text = AppResource.Phone_Onboarding_6_Header;
            DescriptionLabel.Text = AppResource.Phone_Onboarding_6_Content;
            WarningLabel.Text = AppResource.Phone_Onboarding_6_Warning;
            MorningLabel.Text = AppResource.Phone_Onboarding_6_Morning;
            SchoolLabel.Text = AppResource.Phone_Onboarding_6_School;
            WorkLabel.Text = AppResource.Phone_Onboarding_6_Work;
        }

        private void OnMorningTapped(Object sender, EventArgs args)
        {
            Console.WriteLine("OnboardingLastView - On Morning Tapped");
            OnPremadeSchedule(HttpPremadeSchedule.Routine.Morning);
        }

        private void OnSchoolTapped(Object sender, EventArgs args)
        {
            Console.WriteLine("OnboardingLastView - On School Tapped");
            OnPremadeSchedule(HttpPremadeSchedule.Routine.School);
        }

        private void OnWorkTapped(Object sender, EventArgs args)
        {
            Console.WriteLine("OnboardingLastView - On Work Tapped");
            OnPremadeSchedule(HttpPremadeSchedule.Routine.Work);
        }

        private void OnPremadeSchedule(HttpPremadeSchedule.Routine routine)
        {
            // The request runs on a background task that is not awaited, so the navigation below
            // and the closing of onboarding happen before it finishes. On success an application
            // sync starts; on failure a no-internet alert banner is shown.
            Task.Run(async () => {

                bool success = await HttpPremadeSchedule.CreatePremadeSchedule(routine);

                if(success)
                {
                    SyncManager.OnApplicationSync();
                }
                else
                {
                    BannerViewManager.ShowMessage(AppResource.Activity_LabelBannerNoInternet, BannerViewManager.BannerType.Alert);
                }
            });

            // When the menu does not exist yet, navigation is skipped, but onboarding is still
            // hidden.
            if(MenuView.GetInstance() != null)
            {
                MenuView.GetInstance().ShowScheduleView();
                MenuView.GetInstance().ScheduleView.ShowToday();

                // Second call because sometimes the viewpager kind of forgets the current item
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () => {
                    MenuView.GetInstance().ScheduleView.ShowToday();
                    // Returning false stops the timer, so this second ShowToday runs once.
                    return false;
                });
            }

            onboardingPage.HideOnboardingPage();
        }
    }
}
