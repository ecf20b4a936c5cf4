/*
 * XML-serializable report catalog: a group holds name, description and image attributes plus one
 * ReportItem child per report, and each item holds report, title, description and image
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Pridabex.Windows
{
    [Serializable]
    public class ReportGroup
    {

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Description")]
        public string Descripcion { get; set; }

        [XmlAttribute("Image")]
        public string Image { get; set; }

        /// <summary>
        /// Items are written as repeated ReportItem elements directly inside the group, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("ReportItem")]
        public List<ReportItem> ReportItem { get; set; }
    }

    [Serializable]
    public class ReportItem
    {
        [XmlAttribute("Report")]
        public string Report { get; set; }

        [XmlAttribute("Title")]
        public string Title { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        [XmlAttribute("Image")]
        public string Image { get; set; }
    }
}
