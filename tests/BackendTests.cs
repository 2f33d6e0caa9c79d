/*
 * Runs the app's authentication, web API, profile, question, feedback and subscription managers
 * against the backend replacement over HTTP. Each test's constructor first stops any app a UI test
 * left running, then sets the app up on the emulated main thread, so the shared Phone device is
 * ready before the test calls it. Most tests start from LoggedIn, which signs up a fresh user,
 * logs in, fetches the profiles and selects the single one. Results are checked in the app's
 * Repository and, for uploads, in the records Host reads back from the backend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using common.Core;
using common.WebSync;
using galsarex.android;
using galsarex.HttpCalls;
using Newtonsoft.Json.Linq;
using Xunit;

namespace galsarex.Tests
{
    // The app's own managers against the backend replacement, with the app set up as the Android
    // head sets it up.
    [Collection("app")]
    public class BackendTests
    {
        /// <summary>
        /// Phone.Instance is one object per process, so anything a test stores stays visible to the
        /// next one; the "app" collection keeps these tests from running in parallel with the other
        /// tests that share it.
        /// </summary>
        private static readonly Phone Device = Phone.Instance;

        public BackendTests()
        {
            // Destroys an activity a UI test may have left running and waits for its sync, so that
            // sync cannot write into this test's repository.
            Host.Stop();
            // The setup runs through Host.OnMain, whose first call also creates the main thread
            // and its looper.
            Host.OnMain(() => AndroidSetup.EnsureSetup(Android.App.Application.Context));
        }

        /// <summary>
        /// Every call makes a brand-new user, so tests never share an account even though they
        /// share the device. The returned email is only used by the subscription test.
        /// </summary>
        private static string LoggedIn()
        {
            string email = Host.NewUser();
            // "secret1" is the default password NewUser signs up with; .Result blocks until the
            // async login finishes.
            Assert.Equal(AuthenticationManager.LoginAttempt.Success, Device.AuthenticationManager.AttemptLoginAsync(email, "secret1").Result);
            // Signup asks for an associated profile, so after the fetch Single below expects
            // exactly one profile and fails if there are none or several.
            Assert.True(Device.WebApiManager.GetProfiles(10).Result);
            // Tests read GetCurrentProfileId afterwards, so the current profile has to be chosen
            // before LoggedIn returns.
            Device.ProfileManager.UpdateCurrentProfile(Device.ProfileManager.GetProfiles().Single().ProfileId);
            return email;
        }

        /// <summary>
        /// Uses the current profile's id, so LoggedIn must have run first or the activity belongs
        /// to no selected profile.
        /// </summary>
        private static DaltavioActivity Activity(DateTime start, DateTime end)
        {
            DaltavioActivity activity = DaltavioActivity.DefaultDaltavioActivity(Device.ProfileManager.GetCurrentProfileId());
            activity.Title = "Breakfast";
            activity.StartTime = start;
            activity.EndTime = end;
            activity.ActivitySchedule = DaltavioActivity.DefaultActivitySchedule();
            return activity;
        }

        [Fact]
        public void Login_WithTheSignedUpPassword_AndNotWithAWrongOne()
        {
            string email = Host.NewUser();
            // The wrong password is tried first, so the later success also shows that one refused
            // attempt leaves the account usable.
            Assert.Equal(AuthenticationManager.LoginAttempt.WrongMailOrPassword, Device.AuthenticationManager.AttemptLoginAsync(email, "wrong").Result);
            Assert.Equal(AuthenticationManager.LoginAttempt.Success, Device.AuthenticationManager.AttemptLoginAsync(email, "secret1").Result);
            // A successful login is what stores the access token that later calls use.
            Assert.False(string.IsNullOrEmpty(Device.Repository.LoadAccessToken()));
        }

        [Fact]
        public void Profiles_AreFetchedForTheUser()
        {
            LoggedIn();
            // "Ada" is the Name field NewUser sends at signup, which becomes the associated
            // profile's name.
            Assert.Equal("Ada", Device.ProfileManager.GetCurrentProfileName());
            Assert.Equal(Device.ProfileManager.GetCurrentProfileId(), Device.Repository.LoadCurrentProfileID());
        }

        [Fact]
        public void Schedule_ARepeatingActivityComesBackForTheAskedDay()
        {
            LoggedIn();
            // Today 07:00 to 08:00 local time.
            DaltavioActivity activity = Activity(DateTime.Today.AddHours(7), DateTime.Today.AddHours(8));
            activity.ActivitySchedule.RepeatSettings = DaltavioActivity.RepeatSettings.Daily;
            Assert.True(HttpAddActivity.AddActivity(activity).Result);

            DateTime day = DateTime.Today.AddDays(3);
            // The one-day window three days ahead holds exactly one occurrence of the daily
            // series. For example, the series at today 07:00 gives an occurrence at today+3 07:00,
            // which is what the next asserts check.
            DaltavioActivity repeat = Device.WebApiManager.GetSchedule(day, day.AddDays(1), 10).Result.Single();
            Assert.Equal("Breakfast", repeat.Title);
            Assert.Equal(day.AddHours(7), repeat.StartTime);
            // An occurrence keeps the series' OriginalActivityId, which is how it is tied back to
            // the activity that was added.
            Assert.Equal(activity.OriginalActivityId, repeat.OriginalActivityId);
            Assert.True(repeat.IsRepeating());

            // An icon the server does not have is not stored as one.
            Assert.False(Device.WebApiManager.GetImage(Host.Url + "/files/icons/no-such-icon", "no-such-icon").Result);
            // After the failed fetch, HasImage also stays false for that id.
            Assert.False(Device.Repository.HasImage("no-such-icon"));
        }

        [Fact]
        public void AnAnswerAndAnEarlyEndFeedback_AreSentToTheServer()
        {
            LoggedIn();
            string profileId = Device.ProfileManager.GetCurrentProfileId();
            // Puts a question straight into the backend replacement for this profile. The "s"
            // format plus "Z" gives an ISO 8601 UTC time; it started a minute ago and ends in 30
            // minutes, so the app sees it as already due.
            new HttpClient().PostAsync(Host.Url + "/_standin/profiles/" + profileId + "/questions", new StringContent(
                "{\"Title\":\"Ready?\",\"StartTime\":\"" + DateTime.UtcNow.AddMinutes(-1).ToString("s") + "Z\",\"EndTime\":\"" + DateTime.UtcNow.AddMinutes(30).ToString("s") + "Z\"}")).Wait();
            Assert.True(Device.WebApiManager.GetQuestions(10).Result);
            // The device keeps questions from earlier tests, so the question is picked by this
            // test's profile id.
            DaltavioQuestion question = Device.DaltavioQuestionManager.GetAllQuestions().Single(q => q.ProfileId == profileId);
            question.UserResponse = "1";
            question.Answered = true;
            question.AnswerTime = DateTime.Now;
            question.Answer = new DaltavioAnswer { Value = "1", Type = "Regular question" };
            // Only after the answer fields are set does the transfer have something to send for
            // this question.
            Assert.True(Device.WebApiManager.TransferQuestionsToBackend(10).Result);

            // An activity that began 10 minutes ago and is still running, so an early end is a
            // plausible piece of feedback for it.
            DaltavioActivity activity = Activity(DateTime.Now.AddMinutes(-10), DateTime.Now.AddMinutes(50));
            Assert.True(HttpAddActivity.AddActivity(activity).Result);
            Device.FeedbackManager.Add(new FeedbackItem(DateTime.Now, FeedbackItem.FeedbackType.ActivityEarlyEnd, activity.ActivityId, true, profileId));
            Device.WebApiManager.TransferFeedbackItemsToBackend().Wait();

            // Records holds what the app sent, so both uploads are checked on the server side and
            // not only in local state.
            JObject records = Host.Records();
            Assert.Equal("1", (string)records["Questions"].Single(q => (string)q["QuestionId"] == question.QuestionId)["Answer"]["Value"]);
            Assert.Contains(records["Feedback"], f => (string)f["ActivityId"] == activity.ActivityId);
        }

        [Fact]
        public void AnExpiredAccessToken_IsRefreshedOnce()
        {
            LoggedIn();
            // Prefixing the stored token keeps it distinct from the one the server issued, so the
            // next call meets a refused token.
            string expired = "expired-" + Device.Repository.LoadAccessToken();
            Device.Repository.SaveAccessToken(expired);
            // The schedule update still succeeds, and the stored token changes, which shows the
            // refused token was refreshed and the call went through.
            Assert.True(Device.WebApiManager.UpdateDaltavioSchedule(10).Result);
            string refreshed = Device.Repository.LoadAccessToken();
            Assert.NotEqual(expired, refreshed);
            // A second update leaves the refreshed token as it is: a refresh happens only when a
            // token is refused, not on every call.
            Assert.True(Device.WebApiManager.UpdateDaltavioSchedule(10).Result);
            Assert.Equal(refreshed, Device.Repository.LoadAccessToken());

            // The start's login check refuses the expired token and refreshes it too.
            Device.Repository.SaveAccessToken(expired);
            Assert.True(Device.AuthenticationManager.AttemptLoginWithLocalTokens().Result);
            Assert.NotEqual(expired, Device.Repository.LoadAccessToken());
        }

        [Fact]
        public void TheSubscriptionCheck_Refuses()
        {
            string email = LoggedIn();
            // A freshly signed-up user has no subscription; the email from LoggedIn is the one
            // asked about.
            Assert.Equal(SubscriptionManager.SubscriptionStatus.NoSubscription, Device.SubscriptionManager.GetSubscriptionStatus(email).Result);
        }
    }
}
