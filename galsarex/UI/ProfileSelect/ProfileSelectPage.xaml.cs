/*
 * Profile selection page whose constructor loads the XAML and then fills the choose-profile prompt
 * from the translated resources.
 */
using common.Core;
using System.Linq;
using galsarex.Core;
using galsarex.UI.Login;
using galsarex.UI.Menu;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.ProfileSelect
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class ProfileSelectPage : ContentPage
    {
        public ProfileSelectPage()
        {
            InitializeComponent();

            SetupLabels();
        }

        private void SetupLabels ()
        {
            LabelChooseProfile.Text = translation.AppResource.ProfileSelect_ChooseProfile;
        }
    }
}
