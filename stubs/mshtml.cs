// Stand-in for the Windows HTML COM library (mshtml), which can't be had here: only the members
// that the sign-in view calls. On Windows the web browser hands in the real document.
using System.Collections.Generic;

namespace mshtml
{
    /// <summary>
    /// An HTML document.
    /// </summary>
    public interface HTMLDocument
    {
        /// <summary>
        /// The elements whose name attribute is the given name.
        /// </summary>
        IEnumerable<IHTMLElement> getElementsByName(string name);
    }

    /// <summary>
    /// An element of an HTML document.
    /// </summary>
    public interface IHTMLElement
    {
        /// <summary>
        /// The value of the named attribute.
        /// </summary>
        object getAttribute(string strAttributeName, int lFlags);
    }
}
