/*
 * Exception whose message is given directly or built with string.Format.
 */
using System;

namespace OpenOffice {
    public class EOO : Exception {
        public EOO(string message) : base(message) {
        }
        public EOO(string format, params object[] args) : base(string.Format(format, args)) {
        }
    }
}
