/*
 * Declares no members, so it behaves as a plain Editor under its own type name.
 */
using Xamarin.Forms;
namespace galsarex {
    class DaltavioEditor : Editor {

    }
}
