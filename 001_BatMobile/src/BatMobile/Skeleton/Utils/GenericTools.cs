using System;

namespace BatMobile.Skeleton.Utils
{
	public static class GenericTools
	{
		/// <summary>
		/// Equals with null check for parameters 
		/// </summary>
		/// <param name="stringComparison">string comparison value</param>
		public static bool Equals(string str1, string str2, StringComparison stringComparison = StringComparison.InvariantCultureIgnoreCase)
		{
			// Null counts as empty, so null equals "". The default comparison ignores case.
			return string.Equals(str1 ?? string.Empty, str2 ?? string.Empty, stringComparison);
		}

		/// <summary>
		/// Permet de récupérer un champ dans un DataTemplate appelé depuis un page.
		/// https://stackoverflow.com/questions/23809396/accessing-controls-in-listview-itemtemplate-from-codebehind
		/// </summary>
		/// <typeparam name="T">Le type de l'élément recherché dans le datatemplate.</typeparam>
		/// <param name="page">La page contenant le datatemplate.</param>
		/// <param name="name">Le nom de l'élément à retourner.</param>
		public static T FindTemplateElementByName<T>(this Xamarin.Forms.Page page, string name) where T : Xamarin.Forms.Element
		{
			// Only pages that implement IPageController are searched. Returns the first match in
			// child order, or null when nothing matches.
			var pageController = page as Xamarin.Forms.IPageController;
			if (pageController == null) return null;
			foreach (Xamarin.Forms.Element x in pageController.InternalChildren)
			{
				T element = Xamarin.Forms.NameScopeExtensions.FindByName<T>(x, name);
				if (element != null) return element;
			}
			return null;
		}
	}
}
