/*
 * Declares a COM-visible enum that tells code fragments from text fragments.
 */
using System.Runtime.InteropServices;

namespace HtmlAgilityPack
{
    [ComVisible(true)]
    public enum MixedCodeDocumentFragmentType
    {
        Code,
        Text
    }
}
