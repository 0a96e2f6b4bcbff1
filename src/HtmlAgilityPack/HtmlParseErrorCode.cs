/*
 * Declares a COM-visible enum of parse error codes for tag, charset and end-tag problems.
 */
using System.Runtime.InteropServices;

namespace HtmlAgilityPack
{
    [ComVisible(true)]
    public enum HtmlParseErrorCode
    {
        TagNotClosed,
        TagNotOpened,
        CharsetMismatch,
        EndTagNotRequired,
        EndTagInvalidHere
    }
}
