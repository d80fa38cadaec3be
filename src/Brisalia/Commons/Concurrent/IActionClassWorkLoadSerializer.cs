using System;
using System.Threading.Tasks;

namespace Brisalia.Commons.Concurrent
{
    /// <summary>
    /// Implementation should not ever block the thread execution that is calling ScheduleActionAsync
    /// </summary>
    public interface IActionClassWorkLoadSerializer
    {
        Task<T> ScheduleActionAsync<T>(string actionClass, Func<Task<T>> action);
        Task ScheduleActionAsync(string actionClass, Func<Task> action);
        /// <summary>
        /// Even overloads taking synchronous delegates return a Task, keeping the non-blocking rule
        /// above for callers.
        /// </summary>
        Task<T> ScheduleAction<T>(string actionClass, Func<T> action);
        Task ScheduleAction(string actionClass, Action action);
    }
}
