/*
 * Computes completion averages for parts of a site. For a bien, it averages the advancement ratios
 * of its grilles, skipping grilles whose ratio equals Wording.Business.sansObjet; for a zone, it
 * averages the results of its child biens, skipping NaN ones. ComputeCompletionAsync chooses
 * between the two by runtime type, and NaN means nothing could be counted.
 */
using BatMobile.Site.Decoupage.Model;
using System;
using JetBrains.Annotations;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BatMobile.Site.GrillesCotation
{
	public static class CompletionTools
	{
		public static async Task<double> ComputeCompletionBienAsync([NotNull] this BienModel bien, 
			CancellationToken token = default(CancellationToken))
		{
			var avancementBien = 0.0;
			var nombreGrillesNaN = 0;
			var grilles = await bien.GetAllGrillesChantierAsync();
			var nombreGrilles = grilles.Count();

			// ReSharper disable once AsyncConverter.AsyncAwaitMayBeElidedHighlighting
			await Task.Run(async () =>
			{
				foreach (var grille in grilles)
				{
					// Cancellation is checked before each grille, so a cancelled token throws
					// OperationCanceledException.
					token.ThrowIfCancellationRequested();
					var avancementGrille = await grille.GetAdvancementRatioAsync(token);
					if (avancementGrille != Wording.Business.sansObjet)
					{
						avancementBien += Convert.ToDouble(avancementGrille);
					}
					else
					{
						nombreGrillesNaN++;
					}
				}
			}, token);

			// For example, three grilles with ratios 0.5, 1.0 and one sansObjet give 1.5 / 2 =
			// 0.75; if every grille is skipped, NaN is returned instead of dividing by zero.
			return nombreGrillesNaN != nombreGrilles
				? avancementBien / (nombreGrilles - nombreGrillesNaN)
				: double.NaN;
		}

		public static async Task<double> ComputeCompletionZoneAsync([NotNull] this ZoneModel zone,
			CancellationToken token = default(CancellationToken))
		{
			var avancementZone = 0.0;
			var nombreBiens = 0;

			await Task.Run(async () =>
			{
				foreach (var bien in await zone.GetChildrenOfTypeAsync<BienModel>())
				{
					token.ThrowIfCancellationRequested();
					var avancementBien = await bien.ComputeCompletionBienAsync(token);
					if (!double.IsNaN(avancementBien))
					{
						avancementZone += avancementBien;
						nombreBiens++;
					}
				}
			}, token);

			// Each bien weighs the same in this average, whatever its number of grilles.
			return nombreBiens != 0
				? avancementZone / nombreBiens
				: double.NaN;
		}

		public static async Task<double> ComputeCompletionAsync(
			this PartBaseModel section,
			CancellationToken token = default(CancellationToken))
		{
			if (section is ZoneModel zone)
			{
				return await zone.ComputeCompletionZoneAsync(token);
			}
			if (section is BienModel bien)
			{
				return await bien.ComputeCompletionBienAsync(token);
			}
			// Any other section type fails the assertion in debug builds and gives NaN.
			Debug.Assert(false);
			return double.NaN;
		}
	}
}
