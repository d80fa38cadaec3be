/*
 * Bit flags for the processing to skip; All is 0, meaning no bit is set.
 */
using System;
namespace Brisalia.ppdf.Contracts
{
    [Flags]
    public enum ProtectionOption
    {
        All = 0,
        SkipPpdfProcessing = 1,
        SkipWebViewerProcessing = 2,
        StoreOnly = 4
    }
}
