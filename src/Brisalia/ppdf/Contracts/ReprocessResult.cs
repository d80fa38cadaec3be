/*
 * Collects the outcome of reprocessing, pairing each failed Version with the error message it
 * produced.
 */
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public class ReprocessVersionFailure
    {
        public Version Version { get; set; }
        public string ErrorMessage { get; set; }
    }
    
    public class ReprocessResult
    {
        public List<ReprocessVersionFailure> Failures { get; set; }
    }
}
