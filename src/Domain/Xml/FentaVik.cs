namespace CynoNo.Domain.Xml
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Root element "FentaVik" as read from the service's XML; element names must match the service
    /// exactly or the values stay at their defaults.
    /// </summary>
    [XmlRoot(ElementName = "FentaVik")]
    [Serializable]
    public class FentaVik
    {
        [XmlElement(ElementName = "BaseUri")]
        public string BaseUri { get; set; }

        [XmlElement(ElementName = "eid")]
        public string EId { get; set; }

        /// <summary>
        /// Int64 so large version numbers from the service do not overflow.
        /// </summary>
        [XmlElement(ElementName = "version")]
        public Int64 Version { get; set; }

        [XmlElement(ElementName = "updated-at")]
        public String UpdatedAt { get; set; }
    }
}
