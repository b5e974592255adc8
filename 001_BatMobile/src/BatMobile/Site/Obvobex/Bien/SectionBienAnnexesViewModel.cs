/*
 * Edits annexe numbers common to several plans at once. InitializeMatches seeds the list from
 * ObvobexTools.KeepSharedItems over each plan's AdditionalNumeros, using NumeroComparer so that
 * label and value both count. ApplyBienAnnexesChanges replays the recorded BienAnnexesHistory onto
 * one plan's editor, and SectionBienTabViewModel calls it once for each plan editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;

namespace BatMobile.Site.Obvobex.Bien
{
	public class SectionBienAnnexesViewModel : BienAnnexesViewModel
	{
		public SectionBienAnnexesViewModel( Action invokeValuesChanged )
			: base( invokeValuesChanged )
		{
		}

		public void InitializeMatches( IEnumerable<PlanInfos> plansInfos )
		{
			var bienAnnexesTmp =  plansInfos.Select( ( PlanInfos pi ) => pi.AdditionalNumeros )
																		.ToList();

			var bienAnnexes = ObvobexTools.KeepSharedItems( bienAnnexesTmp, new NumeroComparer() );

			BiensAnnexes.AddRange(
				bienAnnexes.Select( ( Numero n ) => new NumeroViewModel( n ) ) );
		}

		public override void ApplyBienAnnexesChanges( PlanInfosEditor planInfosEditor )
		{
			foreach ( var change in BienAnnexesHistory )
			{
				switch ( change.Item2 )
				{
					case Skeleton.Edition.DocumentAction.Modified:
						planInfosEditor.ModifyBienAnnexe( change.Item1, change.Item3 );

						break;
					case Skeleton.Edition.DocumentAction.Added:
						// If this plan already has a number with the same Intitule, that entry is
						// modified instead of a second one being added under the same label.
						var bienAnnexeForKeyAlreadyExist = planInfosEditor.PlanInfos.AdditionalNumeros.FirstOrDefault( er => er.HasSameKey( change.Item1 ) );

						if ( bienAnnexeForKeyAlreadyExist != null )
						{
							planInfosEditor.ModifyBienAnnexe( change.Item1, bienAnnexeForKeyAlreadyExist );
							break;
						}

						planInfosEditor.AddBienAnnexe( change.Item1 );
						break;
					case Skeleton.Edition.DocumentAction.Deleted:
						planInfosEditor.DeleteBienAnnexe( change.Item1 );
						break;
				}
			}
		}
	}
}
