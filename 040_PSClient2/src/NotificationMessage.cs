/*
 * A non-runnable notification that equals any notification with the same message text, including a
 * delegate one. It hashes on that text to stay consistent with that equality.
 */
namespace PSClient2
{
    internal sealed class NotificationMessage : Notification
    {
        public override bool IsRunnable
        {
            get { return false; }
        }

        public NotificationMessage(string message, object button_content = null, object tag = null)
            : base(message, button_content, tag)
        {
        }

        public override bool Equals(Notification other)
        {
            if (other == null) return false;
            return Message.Equals(other.Message);
        }

        public override int GetHashCode()
        {
            return Message.GetHashCode();
        }
    }
}
