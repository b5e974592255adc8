/*
 * Builds folder paths for stored data. Site-scoped folders are subfolders of ProjectPath(siteId),
 * and user-wide catalogs are subfolders of UserDirectory, both taken from the base class. The
 * static string properties return fixed French labels, and none of the path methods here uses
 * them.
 */
using System.IO;
using BatMobile.Skeleton.Save;
using BatMobile.Wording;

namespace BatMobile.SkeletonImpl.Serialization
{
	public class PathFactory : PathFactoryBase
	{
		public static string CRReunion => "Comptes rendus de réunion";
		public static string BER => "Bilans Éco-Responsables";
		public static string RNC => "Relevés des non-conformités";
		public static string RGPA => "Relevés des OBVOBEX";
		public static string RGDC => "Relevés des grilles de cotation";
		public static string PVS => "Procès Verbaux";
		public static string Dashboard => "DashBoard";
		public static string Montage => "Montage";
		public static string Audit => "Audit";
		public static string PVReception => "PV de réception";
		public static string ObvobexParBien => "Rapports par bien";

		/// <summary>
		/// Each call combines afresh with ProjectPath(siteId), and nothing is cached here. A null
		/// siteId reaches ProjectPath unchanged.
		/// </summary>
		public static string ReservesPath( string siteId )
		{
			return Path.Combine( ProjectPath( siteId ), "Reserves" );
		}

		public static string DecoupagePath( string siteId )
		{
			return Path.Combine( ProjectPath( siteId ), "Decoupage" );
		}

		public static string GEDPath( string siteId )
		{
			return Path.Combine( ProjectPath( siteId ), "Ged" );
		}

		/// <summary>
		/// bienId is used as given for the folder name, at the same level as the Reserves,
		/// Decoupage and Ged folders.
		/// </summary>
		public static string BienPath( string siteId, string bienId )
		{
			return Path.Combine( ProjectPath( siteId ), bienId );
		}

		public static string EntreprisesPath()
		{
			return Path.Combine( UserDirectory, "Entreprises" );
		}

		public static string ProfilsPath()
		{
			return Path.Combine( UserDirectory, "Profils" );
		}

		public static string ReservesTypePath()
		{
			return Path.Combine( UserDirectory, "ReservesType" );
		}

		public static string GrilleCotationPath()
		{
			return Path.Combine( UserDirectory, "GrilleCotation" );
		}

		/// <summary>
		/// With grilleId "G1" this gives UserDirectory/GrilleCotation/G1, one level below the
		/// parameterless overload. Path.Combine throws ArgumentNullException on a null grilleId.
		/// </summary>
		public static string GrilleCotationPath( string grilleId )
		{
			return Path.Combine( UserDirectory, "GrilleCotation", grilleId );
		}

		public static string FormTemplatesPath()
		{
			return Path.Combine( UserDirectory, "FormTemplates" );
		}
	}
}
