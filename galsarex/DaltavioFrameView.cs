/*
 * A ContentView subclass that adds no content or behaviour of its own.
 */
using Xamarin.Forms;

namespace galsarex
{
    public class DaltavioFrameView: ContentView
    {
        public DaltavioFrameView()
        {
        }
    }
}
