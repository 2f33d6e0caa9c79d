using Android.Content;
using galsarex;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DaltavioButton), typeof(galsarex.android.DaltavioButtonAndroid))]
namespace galsarex.android {
    class DaltavioButtonAndroid : Xamarin.Forms.Platform.Android.ButtonRenderer {
        public DaltavioButtonAndroid(Context context) : base(context) {
            AutoPackage = false;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e) {
            base.OnElementChanged(e);

            // Control is null when no native button exists, for example while the element is being
            // detached. The padding can only be applied once it exists.
            if (Control != null)
            {
                //The default internal padding for button is 10dp on each side - it overrides the padding we are trying to set. Setting this is crucial - otherwise we will loose space for larger font sizes
                this.Control.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
