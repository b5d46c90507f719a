/*
 * Exception type the login page throws and catches when connecting to the transmitter fails.
 */
using System;

namespace sheep.src.Exceptions
{
    class CannotConnectToTransmitter : Exception
    {
        public CannotConnectToTransmitter() { }

        public CannotConnectToTransmitter(string message) : base(message) { }

        public CannotConnectToTransmitter(string message, Exception inner) : base(message, inner) { }
    }
}
