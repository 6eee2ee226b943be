/*
 * Carries the outcome of one IPCRequest back over the stream, tagged with that request's ID so the
 * receiver can find the waiting caller. Instances come only from CreateSuccess or CreateError,
 * which keep the result or error serializable for BinaryFormatter.
 */
using System;

namespace RALSAVIK
{
    [Serializable()]
    public sealed class IPCResponse
    {
        public int ID { get; private set; }

        public object Result { get; private set; }

        private Exception f_error;
        public Exception Error 
        {
            get { return f_error; }
            private set 
            {
                if (!Object.ReferenceEquals(f_error, value)) 
                {
                    // An exception type that cannot be serialized is replaced by a plain Exception
                    // holding its type name and message. This lets the response still be sent.
                    if (value != null && !value.GetType().IsSerializable)
                        f_error = new Exception(String.Format(
                            "Не сериализуемое исключение: {0}: {1}", value.GetType(), value.Message));
                    else f_error = value;
                }
            }
        }

        private IPCResponse() { }

        public static IPCResponse CreateSuccess(IPCRequest request, object result)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            // A null result is allowed and is sent as a successful null return.
            if (result != null && !result.GetType().IsSerializable)
                throw new InvalidOperationException("IPCResponse: Результат не сериализуем.");

            // The initializer sets f_error directly, so the replacing setter is used only by
            // CreateError.
            return new IPCResponse { ID = request.ID, Result = result, f_error = null };
        }

        public static IPCResponse CreateError(IPCRequest request, Exception error)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            if (error == null)
                throw new ArgumentNullException("error");

            return new IPCResponse { ID = request.ID, Result = null, Error = error };
        }
    }
}
