/*
 * Exception whose message is given directly or built by string.Format from arguments.
 */
namespace SELRABEX
{
    using System;

    public class EPSV : Exception
    {
        public EPSV(string msg) : base(msg)
        {
        }

        public EPSV(string format, params object[] args) : base(string.Format(format, args))
        {
        }
    }
}
