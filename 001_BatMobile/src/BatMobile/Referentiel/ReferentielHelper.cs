/*
 * Gives lazy, single-instance access to the application profiles and reserve form templates, which
 * are created together on first use of Instance.
 */
namespace BatMobile.Referentiel
{
	using BatMobile.FormTemplates;
	using BatMobile.SkeletonImpl.Users;

	public class ReferentielHelper
	{
		public ApplicationProfils Profils { get; protected set; }

		public ReserveFormTemplates ReserveFormTemplates { get; protected set; }

		private static volatile ReferentielHelper _instance;

		private ReferentielHelper()
		{
			Profils = new ApplicationProfils();
			ReserveFormTemplates = new ReserveFormTemplates();
		}

		public static ReferentielHelper Instance
		{
			get
			{
				// Checked again under the lock so two threads racing here create only one helper.
				if (_instance is null)
				{
					lock (_instanceLock)
					{
						if (_instance is null)
						{
							_instance = new ReferentielHelper();
						}
					}
				}

				return _instance;
			}
		}

		private static object _instanceLock = new object();
	}
}
