/*
 * Manages which plans a client can reach through the Obvobex client module. ClientAffectations is
 * a stored document holding one client's plan ids: as a list for JSON, and flattened into one
 * serialized column for the database. ClientAffectationsModifier toggles one plan for one client.
 * It removes the plan when access exists; otherwise it adds the plan, and if the service answers
 * 404 it creates the client and adds again. ClientsAffectationsHelper wraps the service calls,
 * saves each returned document locally, and runs the user flow of confirmation, toggle and result
 * message.
 */
using BatMobile.Database;
using BatMobile.ObvobexClient;
using BatMobile.Licenses;
using BatMobile.Referentiel;
using BatMobile.SDK.Serialization;
using BatMobile.Services;
using BatMobile.Services.Messager;
using BatMobile.Site.Clients;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Skeleton.Utils;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Wording;
using Newtonsoft.Json;
using SQLite;

namespace BatMobile.Site.Obvobex.ClientsAffectations
{
	[Serializable]
	[DatabaseTable(DatabaseTableType.Standard)]
	[ReferentielTable]
	public class ClientAffectations : DocumentBase
	{
		#region Attributs

		private static readonly string Prefix = "ClientAffectations";

		#endregion Attributs

		#region Proprietes

		/// <summary>
		/// Database copy of Affectations, written by BeforeSaving and read back by Initialize;
		/// hidden from JSON so the list is not carried twice.
		/// </summary>
		[Column(nameof(AffectationsBlob))]
		[JsonIgnore]
		public string AffectationsBlob { get; set; }

		/// <summary>
		/// Kept out of the table and stored through AffectationsBlob instead; JSON carries the list
		/// directly.
		/// </summary>
		[Ignore]
		[JsonProperty]
		public List<string> Affectations { get; set; }

		#endregion Proprietes

		#region Constructeurs

		/// <summary>
		/// Leaves Affectations null; OnDeserialized or Initialize later replaces that null with an
		/// empty list.
		/// </summary>
		public ClientAffectations()
		{
		}

		public ClientAffectations(string id)
		{
			Id = id;
			Affectations = new List<string>();
		}

		#endregion Constructeurs

		#region Methodes privees

		/// <summary>
		/// Runs after JSON deserialization, so a payload without the list still gives a non-null
		/// Affectations.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext c)
		{
			Affectations = Affectations ?? new List<string>();
		}

		#endregion Methodes privees

		#region Methodes publiques

		/// <summary>
		/// A null client or null email gives the key with nothing after the underscore.
		/// </summary>
		public static async Task<ClientAffectations> GetClientAffectationsAsync(ClientBase client) => await LazySerialization.GetAsync<ClientAffectations>(Prefix + "_" + (client?.Email ?? string.Empty));

		public bool ContainsPlan(string planId)
		{
			return Affectations?.Contains(planId) == true;
		}

		#endregion Methodes publiques

		#region Methodes override

		public override async Task BeforeSaving(ISerializer serializer)
		{
			await base.BeforeSaving(serializer);

			// Base work runs first; then the list is flattened into the column so the saved row
			// holds the current plan ids.
			AffectationsBlob = await serializer.SerializeAsync(Affectations, null);
		}

		public override async Task Initialize(ISerializer serializer)
		{
			await base.Initialize(serializer);

			// Reverses BeforeSaving; a null result falls back to an empty list.
			List<string> affectations = await serializer.DeserializeFromInternalObjectAsync<List<string>>(AffectationsBlob, null);

			Affectations = affectations ?? new List<string>();
		}

		#endregion Methodes override
	}

	/// <summary>
	/// Holds one client, one plan and the current access state, so each call flips that state once.
	/// </summary>
	public class ClientAffectationsModifier
	{
		private readonly ClientBase _client;
		private readonly PlanModel _plan;
		private readonly bool _hasObvobexClientAccess;

		public ClientAffectationsModifier(ClientBase client, PlanModel plan, bool hasObvobexClientAccess)
		{
			_client = client;
			_plan = plan;
			_hasObvobexClientAccess = hasObvobexClientAccess;
		}

		/// <summary>
		/// Trace for a client without access who is unknown to the service: the first add gets a
		/// 404 and returns false; creation succeeds, so userCreated becomes true and emailSent
		/// takes its result; then the add is retried. The result of the retry is not checked.
		/// </summary>
		public async Task<(bool userCreated, bool emailSent)> ChangeObvobexClientAccessAsync()
		{
			var userCreated = false;
			var emailSent = false;

			if (_hasObvobexClientAccess)
			{
				await ClientsAffectationsHelper.RemoveClientAffectationsAsync(_client.Email, _plan.Id.AsEnumerable());
			}
			else
			{
				var success = await ClientsAffectationsHelper.AddClientAffectationsAsync(_client.Email, _plan.Id.AsEnumerable());

				if (!success)
				{
					try
					{
						emailSent = await ClientsAffectationsHelper.CreateClientAsync(_client);
						userCreated = true;
					}
					catch (ApiException ae) when ((int)ae.StatusCode == 409)
					{
						// A 409 from creation is handled like a success: the flag is set,
						// emailSent stays false, and the add below still runs.
						userCreated = true;
					}

					await ClientsAffectationsHelper.AddClientAffectationsAsync(_client.Email, _plan.Id.AsEnumerable());
				}
			}

			return (userCreated, emailSent);
		}
	}

	public static class ClientsAffectationsHelper
	{
		public static async Task RemoveClientAffectationsAsync(string email, IEnumerable<string> planIds)
		{
			var affectationsService = new ClientAffectationsService();

			StandardResponse<ClientAffectations> result = await affectationsService.RemoveClientAffectationsAsync(email, planIds);

			// The returned document replaces the local copy; there is no catch here, so API errors
			// reach the caller.
			await result.Doc.SaveForImport();
		}

		public static async Task<bool> AddClientAffectationsAsync(string email, IEnumerable<string> planIds)
		{
			try
			{
				var clientAffectationsService = new ClientAffectationsService();

				StandardResponse<ClientAffectations> result = await clientAffectationsService.AddClientAffectationsAsync(email, planIds);

				await result.Doc.SaveForImport();

				return true;
			}
			catch (ApiException ae) when ((int)ae.StatusCode == 404)
			{
				// Only a 404 becomes false, which the modifier takes as the signal to create the
				// client; other API errors propagate.
				return false;
			}
		}

		public static async Task<bool> IsObvobexClientEnabledAsync(string siteId)
		{
			ObvobexModuleMetadata obvobex = await ObvobexModuleMetadata.GetInstanceAsync().NoSync();

			IEnumerable<string> obvobexLicencedSites = await ObvobexLicensesHelper.GetSiteIdsWithObvobexLicenceAsync();

			// All four must hold: metadata present, enabled, status On, and the site among the
			// licensed sites.
			return obvobex != null && obvobex.IsEnabled && obvobex.Status == ObvobexClientStatus.On && obvobexLicencedSites.Contains(siteId);
		}

		public static async Task<MessageResult> ConfirmObvobexClientAccessToggleAsync(BatMobile.Site.Clients.ClientAffectationsViewModel clientAVM)
		{
			var obvobexModuleMetadata = await ObvobexModuleMetadata.GetInstanceAsync();

			var confirmationTitle = clientAVM.HasObvobexClientAccess == true ? Business.obvobexClientsConfirmDesactivation : Business.obvobexClientsConfirmActivation;

			// When access is on, the dialog offers deactivation; otherwise it offers activation,
			// with the email variant of the details when SendMailToNewClientFinal is set.
			var confirmationMessage = clientAVM.HasObvobexClientAccess == true
?
Business.obvobexClientsConfirmDesactivationDetails
: obvobexModuleMetadata.SendMailToNewClientFinal ? Business.obvobexClientsConfirmActivationWithEmailDetails : Business.obvobexClientsConfirmActivationDetails;

			var confirm = clientAVM.HasObvobexClientAccess ? Wording.Skeleton.deactivate : Wording.Skeleton.activate;

			return await MessagerServices.ConfirmAsync(confirmationTitle, confirmationMessage, confirm, Wording.Skeleton.cancel);
		}

		public static async Task ChangeObvobexClientAccessAsync(ClientAffectationsViewModel clientAVM, bool needConfirmation = true)
		{
			MessageResult? confirmationResult = default;

			if (needConfirmation)
			{
				confirmationResult = await ConfirmObvobexClientAccessToggleAsync(clientAVM);
			}

			// With needConfirmation false the dialog is skipped; otherwise only an explicit
			// confirmation goes on, and cancel does nothing.
			if (!needConfirmation || (confirmationResult.HasValue && confirmationResult.Value.Confirmation == true))
			{
				var clientAffectationsModifier = new ClientAffectationsModifier(clientAVM.Client, clientAVM.Plan, clientAVM.HasObvobexClientAccess);

				var result = await WebServicesService.HandleWebServiceAsync(clientAffectationsModifier.ChangeObvobexClientAccessAsync());

				if (result.Result.userCreated)
				{
					var obvobexModuleMetadata = await ObvobexModuleMetadata.GetInstanceAsync();

					// Shown only when a user was created. With SendMailToNewClientFinal true and
					// emailSent false, the warning text appears; with SendMailToNewClientFinal
					// false, the plain created text appears.
					string resultmessage = obvobexModuleMetadata.SendMailToNewClientFinal
					? result.Result.emailSent ? Business.obvobexClientsUserCreatedWithEmail : Business.obvobexClientsUserCreatedWithEmailWarning : Business.obvobexClientsUserCreated;

					await MessagerServices.ShowMessageAsync(string.Empty, resultmessage);
				}
			}
		}

		public static async Task<bool> CreateClientAsync(ClientBase client)
		{
			var obvobexClientService = new ObvobexClientService();

			var result = await obvobexClientService.CreateClientAsync(client);

			// Any status except 206 counts as the email sent; the caller stores this as emailSent.
			return result.Status != 206;
		}
	}
}
