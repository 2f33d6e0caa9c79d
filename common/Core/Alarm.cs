/*
 * Abstract alarm: subclasses implement Setup for a time, action, activity and question, and Cancel
 * only raises the public cancel flag.
 */
using System;

namespace common.Core
{
    public abstract class Alarm
    {
        internal abstract void Setup(DateTime datetime, Action action, DaltavioActivity activity, DaltavioQuestion question);

        public bool cancel;

        public virtual void Cancel()
        {
            cancel = true;
        }
    }
}
