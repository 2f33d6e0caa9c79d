/*
 * Opens the app's store listing by viewing a market URI with ACTION_VIEW from the application
 * context; any failure, such as no app handling the URI, is only logged.
 */
using System;
using static galsarex.Tools.AppRateHandler;
using Android.App;
using Android.Content;
using Android.Net;

namespace galsarex.android.Main.Tools
{

	public class AppRater : IAppRater
	{
		public void RateApp()
		{
			try
			{
				Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=com.galsarex.android");
				Intent intent = new Intent(Intent.ActionView);
				// Needed because the activity is started from the application context rather than
				// from an Activity.
				intent.SetFlags(ActivityFlags.NewTask);
				intent.SetData(uri);
				Android.App.Application.Context.StartActivity(intent);
			}
			catch(Exception e)
			{
				Console.WriteLine("AppRater - Failed to rate app with exception " + e);
			}
		}
	}
}
