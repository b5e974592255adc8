namespace BatMobile.Site.Assignation
{
	/// <summary>
	/// Couple tâche (lot ou rôle) / entreprise d'une affectation. Deux couples aux mêmes ids sont
	/// égaux, ce qui permet Contains, Except et Distinct sur des listes d'affectations.
	/// </summary>
	public class TacheEntreprise
	{
		public string IdTache { get; set; }
		public string IdEntreprise { get; set; }

		public TacheEntreprise (string idTache, string idEntreprise)
		{
			IdTache = idTache;
			IdEntreprise = idEntreprise;
		}

		public TacheEntreprise Clone () => new TacheEntreprise (IdTache, IdEntreprise);

		public override bool Equals (object obj) => obj is TacheEntreprise other && other.IdTache == IdTache && other.IdEntreprise == IdEntreprise;

		public override int GetHashCode () => (IdTache, IdEntreprise).GetHashCode ();
	}
}
