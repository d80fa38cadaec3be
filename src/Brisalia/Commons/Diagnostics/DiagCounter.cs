/*
 * Keeps one counter slot per enum value plus a list of error messages. They are changed only
 * inside actions posted to a ConsumerQueue, never directly by callers. PrintCounters is queued the
 * same way and passes copies of the counters and errors to the caller's print function. The static
 * FormatCounters can turn those copies into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brisalia.Commons.Concurrent;

namespace Brisalia.Commons.Diagnostics
{
    /// <summary>
    /// Class for storing and tracking counters for specific enum.
    /// Note that this class in designed for long run counters. To update numbers it's using separate thread with queue.
    /// There could be lag between counter update and print.
    /// </summary>
    public class DiagCounter<EnumT> : IDisposable where EnumT : struct, IConvertible
    {
        private readonly ConsumerQueue<Action> _queue = new ConsumerQueue<Action>("Diag", DoInvokeAction);
        /// <summary>
        /// There is one slot per enum value, addressed by the value's integer, so the enum's values
        /// must run from 0 to count-1. A value outside that range throws IndexOutOfRangeException
        /// inside the queued action.
        /// </summary>
        private readonly Counter[] _counters = new Counter[Enum.GetValues(typeof(EnumT)).Length];
        /// <summary>
        /// The list grows without limit between prints. Only PrintCounters trims it, keeping the
        /// newest five.
        /// </summary>
        private List<Error> _errors = new List<Error>();

        public DiagCounter()
        {
            // The generic constraint admits any IConvertible struct, such as int, so the enum
            // requirement is checked at run time.
            if (!typeof(EnumT).IsEnum)
            {
                throw new ArgumentException("EnumT must be an enumerated type");
            }
        }

        private static void DoInvokeAction(Action act)
        {
            act();
        }

        public void Dispose()
        {
            _queue.Dispose();
        }

        public void SetCounter(EnumT counter, int value)
        {
            _queue.Enqueue(() =>
            {
                var index = Convert.ToInt32(counter);
                _counters[index].Value = value;
                // LastChange is taken when the queued action runs, so it can lag behind the
                // SetCounter call.
                _counters[index].LastChange = DateTime.Now;
            });
        }

        public void SetCounterMessage(EnumT counter, string value)
        {
            _queue.Enqueue(() =>
            {
                var index = Convert.ToInt32(counter);
                _counters[index].Message = value;
                _counters[index].LastChange = DateTime.Now;
            });
        }

        public void AddCounter(EnumT counter, int value = 1)
        {
            _queue.Enqueue(() =>
            {
                var index = Convert.ToInt32(counter);
                _counters[index].Value += value;
                _counters[index].LastChange = DateTime.Now;
            });
        }

        public void AddError(String error)
        {
            // The time is captured on the caller's thread, so an error's time is when it was
            // reported, not when the queue reached it.
            var time = DateTime.Now;
            _queue.Enqueue(() => { _errors.Add(new Error { Message = error, Time = time }); });
        }

        public void PrintCounters(Action<Counter[], List<Error>> printFunction)
        {
            _queue.Enqueue(() =>
            {
                KeepLastErrorsOnly();
                // Copies into a new array, so the print function cannot replace entries of
                // _counters.
                var copyCounters = _counters.ToArray();
                // ToList gives the function its own list, which later AddError actions do not
                // change.
                printFunction(copyCounters, _errors.ToList());
            });
        }

        private void KeepLastErrorsOnly()
        {
            if (_errors.Count > 5)
            {
                // Keeps the newest five. With 8 errors it skips the oldest 3.
                _errors = _errors.Skip(_errors.Count - 5).ToList();
            }
        }

        public static String FormatCounters(Counter[] counters, List<Error> lastErrors)
        {
            var sb = new StringBuilder(1000);
            // Names are padded to the longest enum name so the colons line up.
            int maxName = Enum.GetNames(typeof(EnumT)).Select(name => name.Length).Max();
            foreach (EnumT counterEnum in Enum.GetValues(typeof(EnumT)))
            {
                var counter = Convert.ToInt32(counterEnum);
                // A null LastChange means the counter was never set or added to.
                if (counters[counter].LastChange != null)
                {
                    if (string.IsNullOrEmpty(counters[counter].Message))
                    {
                        // Values are zero-padded to seven digits, so 42 prints as 0000042. Times
                        // use the round-trip o format.
                        sb.AppendFormat("{0} : {1:0000000} {2:o}\n", Enum.GetName(typeof(EnumT), counterEnum).PadRight(maxName), counters[counter].Value, counters[counter].LastChange);
                    }
                    else
                    {
                        sb.AppendFormat("{0} : {1:0000000} {2:o} - {3}\n", Enum.GetName(typeof(EnumT), counterEnum).PadRight(maxName), counters[counter].Value, counters[counter].LastChange, counters[counter].Message);
                    }
                }
                else
                {
                    sb.AppendFormat("{0} : {1:0000000} - Not Set\n", Enum.GetName(typeof(EnumT), counterEnum).PadRight(maxName), counters[counter].Value);
                }
            }

            if (lastErrors.Count == 0)
            {
                sb.AppendLine("No errors.");
            }
            else
            {
                sb.AppendFormat("Last {0} errors:\n", lastErrors.Count);
                foreach (var error in lastErrors)
                {
                    sb.AppendFormat("{0:o} - {1}\n", error.Time, error.Message);
                }
            }
            sb.AppendLine();

            return sb.ToString();
        }
    }

    public class Error
    {
        public string Message;
        public DateTime Time;
    }
}
