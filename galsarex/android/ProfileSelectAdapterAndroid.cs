/*
 * Supplies the rows of the Android profile picker list: one row per profile in the ProfileManager
 * list fetched at construction, each showing the profile name and a fixed logo.
 * CellPositionClicked makes the clicked profile current and notifies the shared AppPage.
 */
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Graphics;
using common.Core;
using galsarex.android;
using Android.Views;
using Android.App;

namespace galsarex.android
{
    class ProfileSelectAdapterAndroid : BaseAdapter<string>
    {
        Activity context;
        List<Profile> profiles;

        public ProfileSelectAdapterAndroid(Activity context) : base()
        {
            this.context = context;
            profiles = Phone.Instance.ProfileManager.GetProfiles();
        }

        /// <summary>
        /// Returns an empty string for every position; rows are filled from profiles in GetView
        /// instead.
        /// </summary>
        public override string this[int position]
        {
            get
            {
                return "";
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return profiles.Count; }
        }

        public void CellPositionClicked(int position)
        {
            // Positions are taken to be one ahead of the list index: a click at position 1 selects
            // profiles[0], and position 0 would index -1 and throw.
            Profile profile = profiles[position - 1];

            Console.WriteLine("ProfileSelectAdapterAndroid - Profile selected with name " + profile.ProfileName + " and Id " + profile.ProfileId);
            Phone.Instance.ProfileManager.UpdateCurrentProfile(profile.ProfileId);
            galsarex.UI.AppPage.OnProfileSelectedStatic();
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Profile profile = profiles[position];

            // A recycled row is reused and only its text and image are reset.
            View view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(
                    Resource.Layout.ProfileSelectTemplateView, null);
            }

            TextView profileName = view.FindViewById<TextView>(Resource.Id.profile_name);
            profileName.Text = profile.ProfileName;

            SetImageView(profile, view);

            return view;
           
        }

        private void SetImageView(Profile profile, View view)
        {
            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.image);

            // Looks up the daltavioLogo120 drawable id by reflection on each call, so every row
            // shows the same image whatever the profile.
            int drawableId = (int)typeof(Resource.Drawable).GetField("daltavioLogo120").GetValue(null);
            imageView.SetImageResource(drawableId);
        }
    }
}
