/*
 * Navigation page that uses the app's bar color on Android and iPhone, adds white bar text on
 * iPhone only, and enables the back button.
 */
using common;
using System;
using galsarex.UI;
using Xamarin.Forms;


namespace galsarex.UI.CustomViews
{
    class DaltavioNavigationPage : NavigationPage
    {
        public DaltavioNavigationPage(Page root)
                : base(root)
        {
            // Other device types keep the default bar colors.
            if (Phone.Instance.type == CurrentDevice.Type.Android)
            {
                   this.BarBackgroundColor = Color.FromHex("428DFF");
            }

            if (Phone.Instance.type == CurrentDevice.Type.iPhone)
            {
                this.BarBackgroundColor = Color.FromHex("428DFF");
                this.BarTextColor = Color.White;
            }

            // Sets the attached back-button property on this navigation page itself, not on the
            // root page.
            SetHasBackButton(this, true);
        }

 
    }
}
