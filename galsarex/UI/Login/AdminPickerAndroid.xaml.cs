/*
 * Lets the user switch between an edit role and a viewer-only role by tapping one of two views.
 * The choice is read from the AdminManager singleton when the picker is built and written back on
 * every tap, and each change repaints both options.
 */
using System;
using galsarex.Core;
using galsarex.translation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Login
{
    public partial class AdminPickerAndroid : ContentView
    {
        public AdminPickerAndroid()
        {
            InitializeComponent();

            EditAuthorizationLabel.Text = AppResource.Phone_Login_AdminUser;
            ViewerOnlyLabel.Text = AppResource.Phone_Login_ViewerUser;

            // Reading the stored flag first makes the initial highlight match AdminManager;
            // because SetAdminUser also persists its argument, construction writes that same value
            // back once.
            bool currentAdmin = AdminManager.Instance().IsAdminUser();
            SetAdminUser(currentAdmin);
        }

        void OnEditAuthroizationViewTapped(object sender, EventArgs args)
        {
            SetAdminUser(true);
        }

        void OnViewerOnlyViewTapped(object sender, EventArgs args)
        {
            SetAdminUser(false);
        }

        /// <summary>
        /// Paints the chosen option with a #428DFF background and white text and icon, and the
        /// other option with the reverse, so exactly one of the two looks selected.
        /// </summary>
        void SetAdminUser(bool isAdmin)
        {
            if (isAdmin)
            {
                EditAuthorizationView.BackgroundColor = Color.FromHex("#428DFF");
                ViewerOnlyView.BackgroundColor = Color.White;
                EditAuthorizationLabel.TextColor = Color.White;
                ViewerOnlyLabel.TextColor = Color.FromHex("#428DFF");
                EditAuthorizationImage.Source = "Other/other_material_edit_white.png";
                ViewerOnlyImage.Source = "Other/other_material_eye_blue.png";
            }
            else
            {
                EditAuthorizationView.BackgroundColor = Color.White;
                ViewerOnlyView.BackgroundColor = Color.FromHex("#428DFF");
                EditAuthorizationLabel.TextColor = Color.FromHex("#428DFF");
                ViewerOnlyLabel.TextColor = Color.White;
                EditAuthorizationImage.Source = "Other/other_material_edit_blue.png";
                ViewerOnlyImage.Source = "Other/other_material_eye_white.png";
            }

            // Saved after the visual swap on every call, so the tap handlers need no separate save
            // step.
            AdminManager.Instance().SetAdminUser(isAdmin);
        }
    }
}
