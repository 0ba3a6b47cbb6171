/*
 * Maps one tree node element: whether it is a page, its tree id and its display text.
 */
namespace CynoNo.Domain.Xml
{
    using System;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "node")]
    [Serializable]
    public class LevelNode
    {
        /// <summary>
        /// Accepts XML boolean text such as true, false, 1 or 0.
        /// </summary>
        [XmlElement(ElementName = "is-page", Type = typeof(bool))]
        public bool IsPage { get; set; }

        [XmlElement(ElementName = "tree-id")]
        public string TreeId { get; set; }

        [XmlElement(ElementName = "display-text")]
        public string DisplayText { get; set; }
    }
}
