/*
 * Declares its own ItemSelected event, which hides the one on ListView and is raised only by
 * NotifyItemSelected with the given item; with no subscribers, the call only logs.
 */
using System;
using Xamarin.Forms;
using common.Tools;
namespace galsarex {
    public class DaltavioListViewProfileSelect : ListView {

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public void NotifyItemSelected(object item) {
            Console.WriteLine("DaltavioListViewProfileSelect - Notifity Item Selected");
            if(ItemSelected != null) {
                ItemSelected(this, new SelectedItemChangedEventArgs(item));
            }
        }
    }
}
