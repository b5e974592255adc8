using System;
using System.ComponentModel;
using System.Globalization;

namespace BatMobile.Site.Assignation
{
	/// <summary>
	/// A task and company pair. Two pairs with the same ids are equal, so pairs can be looked up in
	/// lists and used as dictionary keys (written "IdTache|IdEntreprise" as a JSON key).
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TacheEntrepriseConverter))]
	public class TacheEntreprise : IEquatable<TacheEntreprise>
	{
		public string IdTache { get; set; }
		public string IdEntreprise { get; set; }

		public TacheEntreprise() { }

		public TacheEntreprise(string idTache, string idEntreprise)
		{
			IdTache = idTache;
			IdEntreprise = idEntreprise;
		}

		public TacheEntreprise Clone() => new TacheEntreprise(IdTache, IdEntreprise);

		public bool Equals(TacheEntreprise other) => other != null && IdTache == other.IdTache && IdEntreprise == other.IdEntreprise;

		public override bool Equals(object obj) => Equals(obj as TacheEntreprise);

		public override int GetHashCode() => (IdTache, IdEntreprise).GetHashCode();

		public override string ToString() => IdTache + "|" + IdEntreprise;
	}

	/// <summary>
	/// Reads a pair back from its ToString form.
	/// </summary>
	public class TacheEntrepriseConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!(value is string s))
				return base.ConvertFrom(context, culture, value);
			var parts = s.Split('|');
			return new TacheEntreprise(parts[0], parts.Length > 1 ? parts[1] : null);
		}
	}
}
