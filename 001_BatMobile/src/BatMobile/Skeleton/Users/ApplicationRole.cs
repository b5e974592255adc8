/*
 * Represents an application role by its name and manager flag, with an optional delegate that
 * supplies its displayed label; two roles are equal only when their runtime types, Name and
 * IsManager all match, and the label plays no part.
 */
using System;

namespace BatMobile.Skeleton.Users
{
	public class ApplicationRole
    {
		public string Name { get; set; }
		public bool IsManager { get; set; }

		public ApplicationRole(string name, bool isManager, Func<string> getTraduction = null)
		{
			this.Name = name;
			this.IsManager = isManager;
			this.GetTraduction = getTraduction;
		}

		public Func<string> GetTraduction { protected get; set; }

		public string Traduction
		{
			get
			{
				if (this.GetTraduction != null)
					return this.GetTraduction();
				else
					return string.Empty;
			}
		}

		public override int GetHashCode()
		{
			// The hash is the name length, so roles that are equal under Equals share a hash; a
			// null Name throws here.
			return this.Name.Length;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}
			var other = (ApplicationRole)obj;
			return Name.Equals(other.Name) && IsManager == other.IsManager;
		}
	}
}
