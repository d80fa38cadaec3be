/*
 * Times each method the aspect is applied to and writes one trace-level log line per call, with
 * the arguments and then the result and elapsed time or the exception. OnEntry starts a Stopwatch
 * and passes it to OnExit through MethodExecutionTag, but only when tracing is on for the
 * declaring type's logger. OnExit chooses the path. Exceptions go to TraceException. A returned
 * Task is traced once it completes, which may happen on a continuation. Other results go to
 * TraceInfo. Every argument and result passes through FormatObject, which writes JSON for the
 * types ShouldJustPrintTheType lets through and the bare type name for the rest.
 */
using Common.Logging;
using Newtonsoft.Json;
using PostSharp.Aspects;
using PostSharp.Extensibility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Brisalia.Commons.Diagnostics.Aspects
{
    [Serializable]
    [MulticastAttributeUsage(MulticastTargets.Method)]
    public class TraceMethod : OnMethodBoundaryAspect
    {
        /// <summary>
        /// The set is public and mutable, so any type added to it also has its values rendered as
        /// JSON.
        /// </summary>
        public static readonly ISet<Type> PRINTABLE_TYPES = new HashSet<Type> {
            typeof(String), typeof(Decimal), typeof(Guid)
        };

        /// <summary>
        /// PostSharp serializes the aspect instance, so the logger is not stored with it.
        /// RuntimeInitialize rebuilds it before any OnEntry runs.
        /// </summary>
        [NonSerialized]
        private ILog log;

        /// <summary>
        /// Prefixes of full type names whose values are written as JSON. Null means no extra types.
        /// </summary>
        public IEnumerable<string> JsonRenderTypes { get; set; }
        
        public override void RuntimeInitialize(MethodBase method)
        {
            log = LogManager.GetLogger(method.DeclaringType);
        }

        public override void OnEntry(MethodExecutionArgs args)
        {
            if (log.IsTraceEnabled)
            {
                Stopwatch stopWatch = new Stopwatch();
                // The tag carries this call's own stopwatch to OnExit. When tracing is off the tag
                // stays null and OnExit logs nothing.
                args.MethodExecutionTag = stopWatch;
                stopWatch.Start();
            }
        }

        public override void OnExit(MethodExecutionArgs args)
        {
            // no stopwatch when tracing was switched on while the method ran
            if (log.IsTraceEnabled && args.MethodExecutionTag != null)
            {
                var stopWatch = (Stopwatch)args.MethodExecutionTag;
                if (args.Exception != null)
                {
                    var ex = args.Exception;
                    TraceException(args, stopWatch, ex);
                }
                else
                {
                    var methodInfo = args.Method as MethodInfo;
                    if (methodInfo != null)
                    {
                        // A null task is not awaited and falls through to TraceInfo as "returned
                        // null". For a pending task the stopwatch keeps running, so the logged
                        // time covers the whole asynchronous work and not just the synchronous
                        // part.
                        if (args.ReturnValue != null && typeof(Task).IsAssignableFrom(methodInfo.ReturnType))
                        {
                            var task = (Task)args.ReturnValue;

                            // A completed task is traced at once. Otherwise a continuation traces
                            // it after OnExit has returned, which is why TraceTaskResult catches
                            // its own errors.
                            if (task.IsCompleted)
                                TraceTaskResult(args, stopWatch, task);
                            else
                                task.ContinueWith(t => TraceTaskResult(args, stopWatch, t));
                        }
                        else
                        {
                            TraceInfo(args, stopWatch, args.ReturnValue, methodInfo.ReturnType);
                        }
                    }
                    else if (args.Method is ConstructorInfo)
                    {
                        stopWatch.Stop();
                        log.Trace(args.Method.Name + "(" + FormatArguments(args.Arguments) + ") constructed " +
                                 FormatResultType(args.ReturnValue) + " in " + stopWatch.Elapsed.ToString("c"));
                    }
                }
            }
        }

        private void TraceException(MethodExecutionArgs args, Stopwatch stopWatch, Exception ex)
        {
            stopWatch.Stop();

            // Task.Exception is an AggregateException, so faulted tasks list each inner exception,
            // separated by commas, instead of the wrapper.
            if (ex is AggregateException aggrex)
            {
                log.Trace(args.Method.Name + "(" + FormatArguments(args.Arguments) + ") thrown " +
                          String.Join(", ", aggrex.InnerExceptions.Select(ix => FormatException(ix))) + " in " + stopWatch.Elapsed.ToString("c"));
            }
            else
            {
                log.Trace(args.Method.Name + "(" + FormatArguments(args.Arguments) + ") thrown " +
                          FormatException(ex) + " in " + stopWatch.Elapsed.ToString("c"));
            }
        }

        private void TraceTaskResult(MethodExecutionArgs args, Stopwatch stopWatch, Task task)
        {
            try
            {
                if (task.IsFaulted)
                {
                    TraceException(args, stopWatch, task.Exception);
                }
                else
                {
                    // the declared type: a plain Task's runtime type can hold a placeholder Result
                    var taskResultProperty = ((MethodInfo)args.Method).ReturnType.GetProperty("Result");
                    // Task<T> has a public Result and produces a "returned" line. A plain Task has
                    // none and is logged as finished.
                    if (taskResultProperty != null)
                    {
                        TraceInfo(args, stopWatch, taskResultProperty.GetValue(task), taskResultProperty.PropertyType);
                    }
                    else
                    {
                        TraceInfo(args, stopWatch, null, typeof(void));
                    }
                }
            }
            catch (Exception t)
            {
                // Any failure while reading the result, such as the Result getter throwing, is
                // logged here instead of escaping the continuation.
                log.Trace("trace method error " + args.Method.Name, t);
            }
        }

        private void TraceInfo(MethodExecutionArgs args, Stopwatch stopWatch, object resultValue, Type resultType)
        {
            stopWatch.Stop();
            string msg = args.Method.Name + "(" + FormatArguments(args.Arguments) + ")";
            if (resultType != typeof(void))
            {
                // Example: Add(2, "x") returning 5 logs Add(2, "x") returned 5 in
                // 00:00:00.0012345. Strings keep their JSON quotes.
                msg = msg + " returned " + FormatResultType(resultValue) + " in " + stopWatch.Elapsed.ToString("c");
            }
            else
            {
                msg = msg + " finished in " + stopWatch.Elapsed.ToString("c");
            }

            log.Trace(msg);
        }

        private string FormatArguments(Arguments arguments)
        {
            using (var writer = new StringWriter())
            {
                var afterFirst = false;
                foreach (Object obj in arguments)
                {
                    if (afterFirst)
                    {
                        writer.Write(", ");
                    }
                    else
                    {
                        afterFirst = true;
                    }

                    FormatObject(writer, obj);
                }
                return writer.ToString();
            }
        }

        private string FormatResultType(Object returnValue)
        {
            var writer = new StringWriter();
            FormatObject(writer, returnValue);
            return writer.ToString();
        }

        private void FormatObject(TextWriter writer, Object obj)
        {
            // Null is not short-circuited here and serializes to null.
            if (ShouldJustPrintTheType(obj))
            {
                writer.Write("[" + obj.GetType().FullName + "]");
                return;
            }

            try
            {
                writer.Write(JsonConvert.SerializeObject(obj));
            }
            catch (Exception)
            {
                // If serialization throws, the type name is written followed by whatever ToString
                // returns. If ToString also throws, only the type name remains.
                writer.Write("[" + obj.GetType().FullName + "]");
                try
                {
                    writer.Write(obj.ToString());
                }
                catch (Exception)
                {
                }
            }
        }

        private String FormatException(Exception ex)
        {
            return ex.GetType().FullName + " [" + ex.Message + "]";
        }

        private bool ShouldJustPrintTheType(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var type = obj.GetType();
            // Primitives, PRINTABLE_TYPES entries and any type whose lower-cased full name
            // contains .contracts. go to JSON. So My.Contracts.Order is serialized, while
            // My.Domain.Order prints as [My.Domain.Order] unless a JsonRenderTypes prefix matches
            // it.
            if (type.IsPrimitive || PRINTABLE_TYPES.Contains(type) ||
                type.FullName.ToLowerInvariant().Contains(".contracts."))
            {
                return false;
            }

            if (JsonRenderTypes != null)
            {
                foreach (var jsonRenderType in JsonRenderTypes)
                {
                    // This is a plain prefix test on the full name, so the prefix My.Dto also
                    // matches My.DtoExtra.Item.
                    if (type.FullName.StartsWith(jsonRenderType))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
