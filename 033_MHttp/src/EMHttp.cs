using System;

namespace MHttp
{
    /// <summary>
    /// Error of the multipart HTTP reader: wrong use or a broken stream.
    /// </summary>
    public class EMHttp : Exception
    {
        public EMHttp(string message)
            : base(message)
        {
        }
    }
}
