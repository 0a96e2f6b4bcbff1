/*
 * Declares COM-visible enums for HTML element flags and attribute value quoting.
 */
using System;
using System.Runtime.InteropServices;

namespace HtmlAgilityPack
{
    /// <summary>
    /// Each value is a distinct bit, so flags combine with bitwise OR.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    public enum HtmlElementFlag
    {
        CData = 1,
        Empty = 2,
        Closed = 4,
        CanOverlap = 8
    }

    [ComVisible(true)]
    public enum AttributeValueQuote
    {
        SingleQuote,
        DoubleQuote
    }
}
