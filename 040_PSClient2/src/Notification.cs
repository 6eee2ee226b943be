/*
 * Base for notifications that carry a required message text plus optional button content and a
 * tag. Subclasses decide whether a notification can run and define its equality and hashing. The
 * object Equals overload rejects anything that is not a notification and forwards to the typed
 * overload.
 */
using System;

namespace PSClient2
{
    public abstract class Notification : IEquatable<Notification>
    {
        public string Message { get; private set; }

        public object ButtonContent { get; private set; }

        public object Tag { get; private set; }

        public abstract bool IsRunnable { get; }

        protected Notification(string message, object button_content, object tag)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            Message = message;
            ButtonContent = button_content;
            Tag = tag;
        }

        /// <summary>
        /// Throws unless a subclass overrides it.
        /// </summary>
        public virtual void Run()
        {
            throw new NotImplementedException("Run is not implemented.");
        }

        public abstract bool Equals(Notification other);

        public abstract override int GetHashCode();

        public override bool Equals(object obj)
        {
            if (!(obj is Notification)) return false;
            return Equals((Notification)obj);
        }
    }
}
