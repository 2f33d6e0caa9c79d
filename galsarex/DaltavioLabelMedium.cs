/*
 * A label whose font size FontConverter converts once through AdjustFontSize, which returns true
 * only on the first call; the AndroidBold flag is only stored here.
 */
using Xamarin.Forms;
using galsarex.Tools;
namespace galsarex {
    public class DaltavioLabelMedium : Label {

        public bool AndroidBold;
        private bool fontSizeHasBeenAdjusted;

        public bool AdjustFontSize() {
            if(fontSizeHasBeenAdjusted)
                return false;
            FontConverter.ConvertFontSize(this);
            fontSizeHasBeenAdjusted                                     = true;
            return true;
        }
    }
}
