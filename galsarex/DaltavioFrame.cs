/*
 * Declares no members, so it behaves as a plain Frame under its own type name.
 */
using Xamarin.Forms;
namespace galsarex {
    public class DaltavioFrame : Frame {

    }
}
