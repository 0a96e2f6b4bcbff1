/*
 * Declares a COM-visible enum choosing inner text, inner HTML or outer HTML.
 */
using System.Runtime.InteropServices;

namespace HtmlAgilityPack
{
    [ComVisible(true)]
    public enum ReturnType
    {
        InnerText,
        InnerHtml,
        OuterHtml
    }
}
