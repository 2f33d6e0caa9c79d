/*
 * Renders DaltavioListViewProfileSelect as a native list backed by ProfileSelectAdapterAndroid.
 * When a new element arrives it installs the adapter and subscribes to item clicks. It
 * unsubscribes when an old element is replaced, so one list view does not fire the handler twice.
 */
using Android.Content;
using common.Core;
using System;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioListViewProfileSelect), typeof(galsarex.android.ProfileSelectAndroid))]
namespace galsarex.android
{
    class ProfileSelectAndroid : Xamarin.Forms.Platform.Android.ListViewRenderer
    {
        private Context context;

        private ProfileSelectAdapterAndroid adapter;

        public ProfileSelectAndroid(Context context) : base(context)
        {
            AutoPackage = false;
            this.context = context;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                Control.ItemClick -= OnItemClick;
            }

            if (e.NewElement != null)
            {
                // Only a MainActivity context is accepted; with any other context the list gets no
                // adapter and no click handler.
                MainActivity mainActivity = context as MainActivity;

                if(mainActivity == null)
                {
                    Console.WriteLine("ProfileSelectAndroid - ERROR - Activity is null");
                    return;
                }

                adapter = new ProfileSelectAdapterAndroid(mainActivity);
                Control.Adapter = adapter;

                Control.ItemClick += OnItemClick;
            }
        }

        /// <summary>
        /// Passes the raw list position on; the adapter subtracts one when choosing the profile.
        /// </summary>
        private void OnItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            if(adapter != null)
            {
                adapter.CellPositionClicked(e.Position);
            }
        }
    }
}
