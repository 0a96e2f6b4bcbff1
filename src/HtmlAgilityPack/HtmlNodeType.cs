/*
 * Declares a COM-visible enum naming four node kinds: document, element, comment and text.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace HtmlAgilityPack
{
    [ComVisible(true)]
    public enum HtmlNodeType
    {
        Document,
        Element,
        Comment,
        Text
    }
}
