/*
 * Stand-in for the Office object model, for running the library off Office. It holds only what
 * XmlHelper and CheckingHelper reach through dynamic: a document's custom XML parts, and an
 * application's open windows. The classes are public so that dynamic binds to them.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace CynoNo.Stubs.Office
{
    public class Document
    {
        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();
    }

    public class CustomXMLParts
    {
        private readonly List<CustomXMLPart> parts = new List<CustomXMLPart>();

        public int Count
        {
            get { return parts.Count; }
        }

        /// <summary>
        /// Indexed from 1, as the Office collection is.
        /// </summary>
        public CustomXMLPart this[int index]
        {
            get { return parts[index - 1]; }
        }

        /// <summary>
        /// Throws on text that is not well-formed XML, as Office refuses such a part.
        /// </summary>
        public CustomXMLPart Add(string xml)
        {
            var part = new CustomXMLPart(this, xml);
            parts.Add(part);
            return part;
        }

        internal void Remove(CustomXMLPart part)
        {
            parts.Remove(part);
        }
    }

    public class CustomXMLPart
    {
        private readonly CustomXMLParts owner;

        internal CustomXMLPart(CustomXMLParts owner, string xml)
        {
            this.owner = owner;
            XML = xml;
            DocumentElement = new CustomXMLNode(XDocument.Parse(xml).Root.Name.LocalName);
        }

        public string XML { get; }

        public CustomXMLNode DocumentElement { get; }

        public void Delete()
        {
            owner.Remove(this);
        }
    }

    public class CustomXMLNode
    {
        internal CustomXMLNode(string baseName)
        {
            BaseName = baseName;
        }

        public string BaseName { get; }
    }

    public class Application
    {
        public Windows Windows { get; } = new Windows();
    }

    public class Windows
    {
        public int Count { get; set; }
    }
}
