/*
 * A ScrollView holding a ScheduleView reference and a shared static value, 150 by default.
 */
using Xamarin.Forms;
namespace galsarex {
    public class DaltavioScrollView : ScrollView {
        public static int PointPreventAndroid = 150;
        public UI.Menu.Schedule.ScheduleView ScheduleView;
    }
}
