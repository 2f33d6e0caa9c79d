/*
 * An image that carries display flags and ratios; this class only stores them. SetZoomed records
 * both ratios and sets Zoomed, and SetCircular raises a property change named SetCircular that
 * listeners can react to.
 */
using Xamarin.Forms;
namespace galsarex {
    class DaltavioImage : Image {

        public bool Circular = true;
        public bool Resize;
        public bool Zoomed;
        public bool Borderless;
        public string BorderColorHex;
        public float RatioWidth = 1;
        public float RatioHeight = 1;

        public void SetZoomed(float ratioWidth, float ratioHeight) {
            RatioWidth = ratioWidth;
            RatioHeight = ratioHeight;
            Zoomed = true;
        }

        public void SetCircular() {
            Circular = true;
            OnPropertyChanged("SetCircular");
        }
    }
}
