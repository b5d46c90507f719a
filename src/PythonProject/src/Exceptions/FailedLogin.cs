/*
 * Exception type the login page throws and catches to report wrong credentials.
 */
using System;

namespace sheep.src.Exceptions
{
    class FailedLogin : Exception
    {
        public FailedLogin() { }
        public FailedLogin(string message) : base(message) { }
        public FailedLogin(string message, Exception inner) : base(message, inner) { }
    }
}
