using galsarex.translation;
using Xamarin.Forms;

namespace galsarex.UI.Menu.Activity
{
    /// <summary>
    /// Shown by ActivityView when there is neither a current nor a next activity. The texts are set
    /// by RefreshLabels, which ActivityView calls before showing the view.
    /// </summary>
    public class NoActivityContentView : ContentView
    {
        private readonly Label labelYouHaveNoDaltavioPlans = new Label { HorizontalTextAlignment = TextAlignment.Center };
        private readonly Label labelYouCanCreateActivitiesAt = new Label { HorizontalTextAlignment = TextAlignment.Center };
        private readonly Label labelLoginToEditRights = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public NoActivityContentView()
        {
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(20),
                Children = { labelYouHaveNoDaltavioPlans, labelYouCanCreateActivitiesAt, labelLoginToEditRights },
            };
        }

        public void RefreshLabels()
        {
            labelYouHaveNoDaltavioPlans.Text = AppResource.NoActivity_LabelYouHaveNoDaltavioPlans;
            labelYouCanCreateActivitiesAt.Text = AppResource.NoActivity_LabelYouCanCreateActivitiesAt;
            labelLoginToEditRights.Text = AppResource.NoActivity_LabelLoginToEditRights;
        }
    }
}
