/*
 * A label whose font size FontConverter converts once through AdjustFontSize, which returns true
 * only on the first call; the AndroidBold flag is only stored here.
 */
using Xamarin.Forms;
namespace galsarex {
    public class DaltavioLabelSemibold : Label {

        public bool AndroidBold;
        private bool fontSizeHasBeenAdjusted;

        public bool AdjustFontSize() {
            if(fontSizeHasBeenAdjusted)
                return false;
            Tools.FontConverter.ConvertFontSize(this);
            fontSizeHasBeenAdjusted                                     = true;
            return true;
        }
    }
}
