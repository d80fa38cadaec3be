/*
 * Mutable value holding a count, the time it last changed, and a message.
 */
using System;
using System.Collections.Concurrent;

namespace Brisalia.Commons.Diagnostics
{
    public struct Counter
    {
        public int Value;
        public DateTime? LastChange;
        public string Message;
    }
}
