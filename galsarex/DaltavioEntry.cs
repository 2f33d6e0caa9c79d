/*
 * An entry whose font size FontConverter converts once; AdjustFontSize returns true only on the
 * call that converts and false on every later call.
 */
using Xamarin.Forms;
using galsarex.Tools;
namespace galsarex {
    class DaltavioEntry : Entry {

        private bool        fontSizeHasBeenAdjusted;

        public bool AdjustFontSize() {
            if(fontSizeHasBeenAdjusted)
                return false;
            FontConverter.ConvertFontSize(this);
            fontSizeHasBeenAdjusted                                     = true;
            return true;
        }
    }
}
