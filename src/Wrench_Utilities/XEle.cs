using System.Xml.Linq;

namespace Wrench_Utilities
{
    /// <summary>
    /// An element of an XDoc, with the document it belongs to.
    /// </summary>
    public class XEle
    {
        #region Constructor

        /// <summary>The element oElement of the document oDoc.</summary>
        public XEle(XDoc oDoc, XElement oElement)
        {
            ParentDoc = oDoc;
            Element = oElement;
        }

        #endregion

        #region Properties

        /// <summary>The document the element belongs to.</summary>
        public XDoc ParentDoc { get; }

        /// <summary>The element.</summary>
        public XElement Element { get; }

        #endregion
    }
}
