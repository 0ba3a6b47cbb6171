/*
 * Maps an XML entry element, with its access rights, version and tree path data, onto properties
 * for XmlSerializer.
 */
namespace CynoNo.Domain.Xml
{
    using System;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "entry")]
    [Serializable]
    public class Entry
    {
        public Entry()
        {
            // Deserialization keeps this instance when user-access is absent, so UserAccess stays
            // non-null with both rights false.
            UserAccess = new UserAccess();
        }

        [XmlElement(ElementName = "user-access")]
        public UserAccess UserAccess { get; set; }


        [XmlElement(ElementName = "eid")]
        public String EId { get; set; }

        [XmlElement(ElementName = "attach-file-name")]
        public String AttachFileName { get; set; }

        [XmlElement(ElementName = "attach-content-type")]
        public String AttachContentType { get; set; }

        /// <summary>
        /// Parsed as a 64-bit integer, so non-numeric text makes deserialization fail.
        /// </summary>
        [XmlElement(ElementName = "version")]
        public Int64 Version { get; set; }

        /// <summary>
        /// Kept as raw text, with no date parsing here.
        /// </summary>
        [XmlElement(ElementName = "updated-at")]
        public String UpdatedAt { get; set; }

        [XmlElement(ElementName = "tree-path")]
        public String TreePath { get; set; }

        [XmlElement(ElementName = "tree-path-ids")]
        public String TreePathIds { get; set; }


        [XmlElement(ElementName = "nbid")]
        public String Nbid { get; set; }

    }
}
