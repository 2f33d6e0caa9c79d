/*
 * Arms one alarm as a one-shot Device.StartTimer set for the given time. When it fires, unless the
 * inherited cancel flag is set, it stores the question on AlarmManagerPhone and then runs the
 * action.
 */
using System;
using common;
using common.Core;
using Xamarin.Forms;

namespace galsarex.Core
{
    class AlarmPhone : Alarm
    {
        internal override void Setup(DateTime dateTime, Action action, DaltavioActivity activity, DaltavioQuestion question)
        {
            // This is a workaround to handle Alarm + double questions issue
            Func<bool> wrapperClosure = () => {
                if(!cancel)
                {
                    AlarmManagerPhone.Instance(Phone.Instance).questionToInitialize = question;
                    action();
                }
                return false;
            };

            Device.StartTimer(dateTime - DateTime.Now, wrapperClosure);
        }
    }
}
