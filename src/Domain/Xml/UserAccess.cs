/*
 * Maps read and write permissions from XML, and a missing element leaves that permission false.
 */
namespace CynoNo.Domain.Xml
{
    using System;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "user-access")]
    [Serializable]
    public class UserAccess
    {
        [XmlElement(ElementName = "can-write", Type = typeof(bool))]
        public bool CanWrite { get; set; }

        [XmlElement(ElementName = "can-read", Type = typeof(bool))]
        public bool CanRead { get; set; }
    }
}
