/*
 * Serializable pair of doubles: a local plan scale and a real length.
 */
using System;

namespace BatMobile.Site.Decoupage.Model.Infos
{
	[Serializable]
	public class PlanScales
	{
		public double LocalPlanScale { get; set; }
		public double LocalRealLength { get; set; }
	}
}
