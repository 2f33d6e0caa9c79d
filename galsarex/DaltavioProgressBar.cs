/*
 * Declares no members, so it behaves as a plain ProgressBar under its own type name.
 */
using Xamarin.Forms;
using galsarex.Tools;
namespace galsarex {
    class DaltavioProgressBar : ProgressBar {

    }
}
