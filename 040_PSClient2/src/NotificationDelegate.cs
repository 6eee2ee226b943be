/*
 * A runnable notification that invokes a stored handler with its Tag when Run is called. Two
 * instances are equal when their handlers are equal delegates, whatever their messages, so hashing
 * uses the handler alone.
 */
using System;

namespace PSClient2
{
    internal sealed class NotificationDelegate : Notification
    {
        NotificationDelegateHandler f_target;

        public override bool IsRunnable
        {
            get { return true; }
        }

        public NotificationDelegate(NotificationDelegateHandler target, string message, object button_content = null, object tag = null)
            : base(message, button_content, tag)
        {
            if (target == null) throw new ArgumentNullException("target");
            f_target = target;
        }

        /// <summary>
        /// The tag given at construction is the only argument passed.
        /// </summary>
        public override void Run()
        {
            f_target(Tag);
        }

        public override bool Equals(Notification other)
        {
            if (!(other is NotificationDelegate)) return false;
            return f_target.Equals(((NotificationDelegate)other).f_target);
        }

        public override int GetHashCode()
        {
            return f_target.GetHashCode();
        }
    }
}
