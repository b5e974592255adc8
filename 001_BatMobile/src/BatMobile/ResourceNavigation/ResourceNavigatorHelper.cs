/*
 * Turns a deep-link Uri into a resource type plus parameters, then into the matching
 * ResourceNavigator.
 */
using System;
using System.Collections.Generic;
using BatMobile.ResourceNavigation.Navigators;


namespace BatMobile.ResourceNavigation
{
	public static class ResourceNavigatorHelper
	{
		public static Tuple<ResourceType, Dictionary<string, string>> GetDataFromUrl(Uri url)
		{
			var parameters = new Dictionary<string, string>();
			var resourceType = ResourceType.Undefined;
			// standard url with query : <scheme>://<ResourceType>?param1=value1&param2=value2
			if (!string.IsNullOrEmpty(url.Query))
			{
				resourceType = ResourceTypeExtension.ResourceTypeFromName(url.Host);
				var paths = url.OriginalString.Split('?');
				if (paths.Length > 1)
				{
					// extract query params
					var queryParams = paths[1].Split('&');
					foreach (var oneParam in queryParams)
					{
						var paramValues = oneParam.Split('=');
						if (paramValues.Length == 2)
						{
							// store param in dictionary
							var key = paramValues[0];
							var value = paramValues[1];
							parameters.Add(key, value);
						}
					}
				}
			}
			// custom url : [businessname://]<uuid-part1>/<uuid-part2>
			else
			{
				// application path
				if (url.Host.ToLower().StartsWith("chantier_"))
				{
					var paths = url.OriginalString.Replace($"{url.Scheme}://", string.Empty).Split('/');
					if (paths.Length == 2)
					{
						resourceType = ResourceType.PartNavigation;
						parameters.Add(ResourceNavigator.PART_ROOT_ID, paths[0]);
						parameters.Add(ResourceNavigator.PART_ID, paths[1]);
					}
				}
			}
			return new Tuple<ResourceType, Dictionary<string, string>>(resourceType, parameters);
		}

		/// <summary>
		/// Returns null for Undefined or any unlisted type; a missing parameter key throws
		/// KeyNotFoundException.
		/// </summary>
		public static ResourceNavigator GetNavigatorFromData(ResourceType resourceType, Dictionary<string, string> parameters)
		{
			ResourceNavigator nav = null;
			switch (resourceType)
			{
				case ResourceType.SupportUpload:
					nav = new SupportUploadNavigator(parameters[ResourceNavigator.SUPPORT_UPLOAD_ID]);
					break;
				case ResourceType.SupportDownload:
					nav = new SupportDownloadNavigator(parameters[ResourceNavigator.SUPPORT_DOWNLOAD_PATH]);
					break;
				case ResourceType.PartNavigation:
					nav = new PartNavigator(parameters[ResourceNavigator.PART_ROOT_ID],
					                        parameters[ResourceNavigator.PART_ID]);
					break;
				case ResourceType.Undefined:
					break;
			}
			return nav;
		}
	}
}
