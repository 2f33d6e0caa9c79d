/*
 * A label whose font size FontConverter converts once through AdjustFontSize, which returns false
 * after the first call; AndroidBold and LineCount, 1000 by default, are only stored here.
 */
using Xamarin.Forms;
namespace galsarex {
    public class DaltavioLabelLight : Label {

        public bool AndroidBold;
        private bool fontSizeHasBeenAdjusted;
        public int LineCount = 1000;

        public bool AdjustFontSize() {
            if(fontSizeHasBeenAdjusted)
                return false;
            Tools.FontConverter.ConvertFontSize(this);
            fontSizeHasBeenAdjusted                                     = true;
            return true;
        }
    }
}
