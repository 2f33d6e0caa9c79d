/*
 * A ScrollView that holds a reference to the ScheduleItem it belongs to.
 */
using Xamarin.Forms;
namespace galsarex {
    public class DaltavioScheduleItemScrollView : ScrollView {

        public UI.Menu.Schedule.ScheduleItem ScheduleItem;
    }
}
