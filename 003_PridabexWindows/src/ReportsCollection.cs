/*
 * XML serialization root that holds a list of report groups.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Pridabex.Windows
{
#pragma warning disable 1591

	[System.Serializable]
	[System.Xml.Serialization.XmlRootAttribute("ReportsCollection")]
	public class ReportsCollection
	{
		/// <summary>
		/// Each ReportGroup child element maps to one list entry.
		/// </summary>
		[System.Xml.Serialization.XmlElement("ReportGroup")]
		public List<ReportGroup> ReportGroup { get; set; }
	}
#pragma warning restore 1591
}
