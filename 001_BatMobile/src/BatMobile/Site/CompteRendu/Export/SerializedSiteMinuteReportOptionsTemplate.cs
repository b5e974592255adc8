/*
 * Declares a serializable subclass of SiteMinuteReportOptionsTemplate, marked as a standard
 * database table, that adds a static ID string and two constructors forwarding to the base.
 */
using System;
using BatMobile.Database;

namespace BatMobile.Site.CompteRendu.Export
{
	[Serializable]
	[DatabaseTable( DatabaseTableType.Standard )]
	public class SerializedSiteMinuteReportOptionsTemplate
			: SiteMinuteReportOptionsTemplate
	{
		public static readonly String ID = "SerializedSiteMinuteReportOptionsTemplate";

		public SerializedSiteMinuteReportOptionsTemplate()
			: base() { }

		public SerializedSiteMinuteReportOptionsTemplate( String id )
			: base( ID ) { }
	}
}
