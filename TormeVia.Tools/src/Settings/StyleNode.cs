/*
 * Wraps an XML node so a list control shows it by its "name" attribute while keeping the node
 * itself for later use.
 */
namespace TormeVia.Tools.Settings
{
    using System.Xml;

    using System.Runtime.InteropServices;
    [ComVisible(false)]
    public class StyleNode
    {
        public XmlNode Node;

        public StyleNode(XmlNode nd)
        {
            this.Node = nd;
        }

        public override string ToString()
        {
            return this.Node.Attributes["name"].Value;
        }
    }
}
