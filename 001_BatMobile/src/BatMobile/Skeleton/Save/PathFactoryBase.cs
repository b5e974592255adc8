/*
 * Computes the app's storage paths as static properties under IOHelper.StorageRootPath. Anything
 * built on AppDataDirectory, including the user and project paths, throws ArgumentNullException
 * until SetAppFolderName has been given a non-blank name, and user paths also need a current
 * session user. AppDataDirectory is stored on first read, so a later SetAppFolderName does not
 * move it; most other properties are recomputed on each read.
 */
using BatMobile.SDK.Utils;
using System.IO;
using System;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Save
{
	public class PathFactoryBase
	{
        #region Properties, Indexers

        protected static string AppFolderName { get; set; }

		/// <summary>
		/// With root "/root", folder "App" and user id "u1", this gives "/root/App/u1/Projects".
		/// </summary>
		public static string ProjectsPath => Path.Combine(UserDirectory, "Projects");

        /// <summary>
        /// Needs neither the app folder name nor a session user.
        /// </summary>
        public static string TempDirectory => Path.Combine(GetRootFolderPath(), "SolbeRia", "Storage", "Temp");

		public static string CacheDirectory => Path.Combine(CurrentAppDataDirectory, "Cache");
		public static string HistoTempDirectory => Path.Combine(CurrentAppDataDirectory, "TempSitesHisto");

        /// <summary>
        /// Resolved through the Xamarin.Forms DependencyService on every read, so a platform
        /// IEnvironmentPath must be registered.
        /// </summary>
        public static string AppDocumentsDirectory => DependencyService.Get<IEnvironmentPath>().GetExternalFolderPath(ApplicationServices.AppName);

        public static string AppDocumentsGedDirectory => Path.Combine(AppDocumentsDirectory, "Ged");

		#endregion
		
        #region Methods

		public static void SetAppFolderName(string name)
		{
			AppFolderName = name;
		}

		#endregion

        protected static string AppDataDirectory
		{
			get
			{
				if(string.IsNullOrWhiteSpace(AppFolderName))
				{
					throw new ArgumentNullException("The AppFolderName can not be null. Please initialize it before using this factory.");
				}
				if(string.IsNullOrWhiteSpace(_appDataDirectory))
				{
					_appDataDirectory = Path.Combine(GetRootFolderPath(), AppFolderName);
				}
				return _appDataDirectory;
			}
		}

        internal static string CurrentAppDataDirectory
        {
            get
            {
                // Holds whatever AppDataDirectory returns, copying it again whenever the two
                // differ.
                if (string.IsNullOrEmpty(_currentAppDataDirectory) || !string.Equals(_currentAppDataDirectory, AppDataDirectory))
                {
                    _currentAppDataDirectory = AppDataDirectory;
                }
                return _currentAppDataDirectory;
            }
        }

        private static string GetRootFolderPath()
        {
            return IOHelper.StorageRootPath;
        }

        #region Properties

        public static string UserDirectory => GetUserDirectory(ApplicationServices.Session.CurrentUser.Id);

        public static string UserTempDirectory => Path.Combine(UserDirectory, "Temp");


        #endregion

        #region Methods

        public static string GetUserDirectory(string userId)
        {
            if(string.IsNullOrWhiteSpace(AppFolderName))
            {
                throw new ArgumentNullException("The UserId can not be null. Please initialize it before using this factory.");
            }
            return Path.Combine(AppDataDirectory, userId);
        }

        /// <summary>
        /// The argument is used as a user id: "u1" gives that user's directory plus "Users".
        /// </summary>
        public static string GetUsersDirectory(string username)
        {
            return Path.Combine(GetUserDirectory(username), "Users");
        }


        public static string ProjectPath(string id)
        {
            return Path.Combine(ProjectsPath, id);
        }

        #endregion

        #region Fields

        private static string _currentAppDataDirectory;
        protected static string _appDataDirectory;

        #endregion
    }
}
