/*
 * Carries an optional name, possibly null, along with an event that signals a change.
 */
using System;

namespace cyravik.Services.Common
{
    public class SignaledChangeEventArgs : EventArgs
    {
        public string Name { get; private set; }

        public SignaledChangeEventArgs(string name = null)
        {
            Name = name;
        }
    }
}
