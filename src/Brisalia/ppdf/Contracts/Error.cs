/*
 * Error payloads. Error mirrors an exception with its code, message, stack trace, type and a
 * nested inner error. ValidationError adds string-keyed lists of plain and localizable validation
 * messages.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Brisalia.Commons.Web.Contracts;

namespace Brisalia.ppdf.Contracts
{
    public class Error
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string ExceptionType { get; set; }
        /// <summary>
        /// Each inner error can hold its own inner error, so a chain of nested exceptions becomes a
        /// list that ends at a null inner error.
        /// </summary>
        public Error InnerException { get; set; }
        public Message LocalizableMessage { get; set; }
    }

    public class ValidationError : Error
    {
        public Dictionary<string, List<string>> Validation { get; set; }
        public Dictionary<string, List<Message>> LocalizableValidationMessages { get; set; }
    }
}
