/*
 * Edits the descriptive information of one plan and records each edit as a pending change. An
 * editor comes from GetOrCreateEditorAsync, which loads the plan, its PlanInfos and the matching
 * PlanInfosChanges. Most setters write into PlanInfos and, when the value differs, queue it under
 * a string key through PutInfo. The Add, Modify and Delete methods keep the local collections in
 * step with queued Put or Delete requests. Nothing is persisted until SaveChangesAsync saves the
 * accumulated changes, so callers must call it after their edits.
 */
using BatMobile.Database;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Bien;
using BatMobile.Site.Obvobex.ElementRemis;
using BatMobile.Site.Obvobex.Livraison;
using BatMobile.Site.Obvobex.Vente;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace BatMobile.Site.Obvobex.Synchronization
{
    public class PlanInfosEditor
    {
        private string _siteId;

        /// <summary>
        /// Local copy of the plan's infos. Setters update it directly, so it reflects edits before
        /// they are saved.
        /// </summary>
        public PlanInfos PlanInfos { get; private set; }
        /// <summary>
        /// Accumulates queued field values and collection requests. Both properties are set only by
        /// GetOrCreateEditorAsync, so they are non-null on any editor it returns.
        /// </summary>
        public PlanInfosChanges PlanInfosChanges { get; private set; }

        /// <summary>
        /// Private, so every editor is built through GetOrCreateEditorAsync with both properties
        /// filled.
        /// </summary>
        private PlanInfosEditor(string siteId)
        {
            _siteId = siteId;
        }

        /// <summary>
        /// Queues one field under the given key. Keys such as "Receptionne" or "CompteurElec"
        /// differ from the property names, so the key string, not the property, is what identifies
        /// the field in the changes.
        /// </summary>
        private void PutInfo(string propertyName, object value)
        {
            PlanInfosChanges.PutInfo(propertyName, value);
        }

        /// <summary>
        /// Converts a date for the change payload. A real date is passed through, while null or
        /// ApplicationServices.NO_DATE_SELECTED becomes the text "Inconnue", so the result is
        /// either a DateTime or a string.
        /// </summary>
        private object GetDateForDto(DateTime? date)
        {
            if (date.HasValue && 
                date.Value != ApplicationServices.NO_DATE_SELECTED)
                return date.Value;
            else
                return "Inconnue";
        }

        /// <summary>
        /// Returns null when LazySerialization finds no plan for planId. The infos are loaded
        /// before the changes object because that object is obtained from the infos.
        /// </summary>
        public static async Task<PlanInfosEditor> GetOrCreateEditorAsync(string siteId, string planId)
        {
            var plan = await LazySerialization.GetAsync<PlanModel>(planId, null);
            if (plan == null)
            {
                return null;
            }
            var planInfos = await plan.GetPlanInfosAsync().NoSync();
            var planInfosChanges = await planInfos.GetOrCreatePlanInfosChangesAsync().NoSync();
            return new PlanInfosEditor(siteId) { PlanInfos = planInfos, PlanInfosChanges = planInfosChanges };
        }

        /// <summary>
        /// Setters only modify memory, so edits made without this call stay unsaved in
        /// PlanInfosChanges.
        /// </summary>
        public async Task SaveChangesAsync()
        {
            await PlanInfosChanges.Save().NoSync();
        }

        /// <summary>
        /// Pattern shared by the setters: compare with the current PlanInfos value and, only on a
        /// change, update it and queue the new value. Repeating the same value therefore queues
        /// nothing. Here the key is "Receptionne".
        /// </summary>
        public void SetIsReceived(bool value)
        {
            if (PlanInfos.IsReceived != value)
            {
                PlanInfos.IsReceived = value;
                PutInfo("Receptionne", value);
            }
        }

        public void SetDateReception(DateTime? value)
        {
            if (PlanInfos.DateReception != value)
            {
                PlanInfos.DateReception = value;
                // A cleared date is queued as "Inconnue" rather than null, via GetDateForDto.
                PutInfo("DateReception", GetDateForDto(value));
            }
        }

        /// <summary>
        /// Only the local mode is updated; no change is queued for the mode.
        /// </summary>
        public void SetDateReceptionMode(DateModes value)
        {
            if (PlanInfos.DateReceptionMode != value)
            {
                PlanInfos.DateReceptionMode = value;
            }
        }

        public void SetIsDelivered(bool value)
        {
            if (PlanInfos.IsDelivered != value)
            {
                PlanInfos.IsDelivered = value;
                PutInfo("Livre", value);
            }
        }

        public void SetDateLivraison(DateTime? value)
        {
            if (PlanInfos.DateLivraison != value)
            {
                PlanInfos.DateLivraison = value;
                // Same "Inconnue" substitution as the reception date when the value is null or
                // NO_DATE_SELECTED.
                PutInfo("DateLivraison", GetDateForDto(value));
            }
        }

        /// <summary>
        /// Local only, like the reception date mode; nothing is queued.
        /// </summary>
        public void SetDateLivraisonMode(DateModes value)
        {
            if (PlanInfos.DateLivraisonMode != value)
            {
                PlanInfos.DateLivraisonMode = value;
            }
        }

        public void SetPdlEdf(string value)
        {
            if (PlanInfos.PdlEdf != value)
            {
                PlanInfos.PdlEdf = value;
                PutInfo("PdlEdf", value);
            }
        }

        public void SetElectricityMeter(string value)
        {
            if (PlanInfos.ElectricityMeter != value)
            {
                PlanInfos.ElectricityMeter = value;
                PutInfo("CompteurElec", value);
            }
        }

        public void SetPceGaz(string value)
        {
            if (PlanInfos.PceGaz != value)
            {
                PlanInfos.PceGaz = value;
                PutInfo("PceGaz", value);
            }
        }

        public void SetGazMeter(string value)
        {
            if (PlanInfos.GazMeter != value)
            {
                PlanInfos.GazMeter = value;
                PutInfo("CompteurGaz", value);
            }
        }

        public void SetNumEau(string value)
        {
            if (PlanInfos.NumEau != value)
            {
                PlanInfos.NumEau = value;
                PutInfo("NumEau", value);
            }
        }

        public void SetWaterMeter(string value)
        {
            if (PlanInfos.WaterMeter != value)
            {
                PlanInfos.WaterMeter = value;
                PutInfo("CompteurEau", value);
            }
        }

        public void SetEcsNumber(string value)
        {
            if (PlanInfos.EcsNumber != value)
            {
                PlanInfos.EcsNumber = value;
                PutInfo("NumECS", value);
            }
        }

        public void SetEcsMeter(string value)
        {
            if (PlanInfos.EcsMeter != value)
            {
                PlanInfos.EcsMeter = value;
                PutInfo("CompteurECS", value);
            }
        }

        public void SetIsSCCM(bool value)
        {
            if (PlanInfos.IsSCCM != value)
            {
                PlanInfos.IsSCCM = value;
                // The key queued for this flag is "IsSCCV".
                PutInfo("IsSCCV", value);
            }
        }

        /// <summary>
        /// Entity and EntityString share the key "SocieteType". A named entity sends its
        /// ValueToString text, while OTHER sends nothing here and relies on SetEntityString.
        /// Example: SetEntity(OTHER) then SetEntityString("X") queues "X". The reverse order queues
        /// nothing for "X" unless Entity was already OTHER.
        /// </summary>
        public void SetEntity(Entity value)
        {
            if (PlanInfos.Entity != value)
            {
                PlanInfos.Entity = value;
                if (value != Entity.OTHER)
                {
                    PutInfo("SocieteType", value.ValueToString());
                }
            }
        }

        /// <summary>
        /// The text is always stored locally but is queued only while the entity is OTHER.
        /// </summary>
        public void SetEntityString(string value)
        {
            if (PlanInfos.EntityString != value)
            {
                PlanInfos.EntityString = value;
                if (PlanInfos.Entity == Entity.OTHER)
                {
                    PutInfo("SocieteType", value);
                }
            }
        }

        public void SetRaisonSociale(string value)
        {
            if (PlanInfos.RaisonSocial != value)
            {
                PlanInfos.RaisonSocial = value;
                PutInfo("RaisonSocial", value);
            }
        }

        public void SetSiegeSocial(string value)
        {
            if (PlanInfos.SiegeSocial != value)
            {
                PlanInfos.SiegeSocial = value;
                PutInfo("SiegeSocial", value);
            }
        }

        public void SetCapital(string value)
        {
            if (PlanInfos.Capital != value)
            {
                PlanInfos.Capital = value;
                PutInfo("Capital", value);
            }
        }

        public void SetSiret(string value)
        {
            if (PlanInfos.Siret != value)
            {
                PlanInfos.Siret = value;
                PutInfo("Siret", value);
            }
        }

        public void SetDateActeDeVente(DateTime? value)
        {
            if (PlanInfos.DateActeDeVente != value)
            {
                PlanInfos.DateActeDeVente = value;
                PutInfo("DateActeDeVente", value);
            }
        }

        public void SetNotaire(string value)
        {
            if (PlanInfos.Notaire != value)
            {
                PlanInfos.Notaire = value;
                PutInfo("Notaire", value);
            }
        }

        public void SetAdresseActeDeVente(string value)
        {
            if (PlanInfos.AdresseActeDeVente != value)
            {
                PlanInfos.AdresseActeDeVente = value;
                PutInfo("AdresseActeDeVente", value);
            }
        }

        public void SetMontantTotal(string value)
        {
            if (PlanInfos.MontantTotal != value)
            {
                PlanInfos.MontantTotal = value;
                PutInfo("MontantTotal", value);
            }
        }

        /// <summary>
        /// Stored as Montant but queued under the key "SoldeAPayer".
        /// </summary>
        public void SetMontant(string value)
        {
            if (PlanInfos.Montant != value)
            {
                PlanInfos.Montant = value;
                PutInfo("SoldeAPayer", value);
            }
        }

        /// <summary>
        /// Same split as SetEntity on the key "ModePaiement", except a named mode is queued as its
        /// enum name via ToString.
        /// </summary>
        public void SetModePaiement(ModePaiement value)
        {
            if (PlanInfos.ModePaiement != value)
            {
                PlanInfos.ModePaiement = value;
                if (value != ModePaiement.OTHER)
                {
                    PutInfo("ModePaiement", value.ToString());
                }
            }
        }

        /// <summary>
        /// Queued only while the mode is OTHER; otherwise the text is kept locally only.
        /// </summary>
        public void SetModePaiementString(string value)
        {
            if (PlanInfos.ModePaiementString != value)
            {
                PlanInfos.ModePaiementString = value;
                if (PlanInfos.ModePaiement == ModePaiement.OTHER)
                {
                    PutInfo("ModePaiement", value);
                }
            }
        }

        public void SetBanque(string value)
        {
            if (PlanInfos.Banque != value)
            {
                PlanInfos.Banque = value;
                PutInfo("Banque", value);
            }
        }

        public void SetObservationsPaiement(string value)
        {
            if (PlanInfos.ObservationsPaiement != value)
            {
                PlanInfos.ObservationsPaiement = value;
                PutInfo("Observations", value);
            }
        }

        /// <summary>
        /// A null file name queues a Delete for AppelFondsFinal, and any other value queues a Put.
        /// AppelFondsFinal itself must be non-null, since its FileName is read before anything
        /// else.
        /// </summary>
        public void SetAppelFondsFinal(string value)
        {
            if (PlanInfos.AppelFondsFinal.FileName != value)
            {
                PlanInfos.AppelFondsFinal.FileName = value;
                PlanInfosChanges.ChangeAppelFondsFinal(value, value != null ? HttpMethod.Put : HttpMethod.Delete);
            }
        }

        /// <summary>
        /// Shared by add and modify. When a non-empty old entry has a different key than the new
        /// one, the old key's Delete is queued first, then the new entry's Put. Example: changing
        /// key A to B queues Delete A then Put B. Editing other fields under key A queues only Put
        /// A, and an add (no old entry) queues only Put.
        /// </summary>
        void UpdateBienAnnexe(Numero newBienAnnexe, Numero oldBienAnnexe = null)
        {
            if (oldBienAnnexe != null && !oldBienAnnexe.IsEmpty() && !newBienAnnexe.HasSameKey(oldBienAnnexe))
            {
                PlanInfosChanges.ChangeBienAnnexe(oldBienAnnexe, HttpMethod.Delete);
            }
            PlanInfosChanges.ChangeBienAnnexe(newBienAnnexe, HttpMethod.Put);
        }

        /// <summary>
        /// Same split as SetEntity on the key "BienType", with a named type queued as its enum
        /// name.
        /// </summary>
        public void SetBienType(BienEnum value)
        {
            if (PlanInfos.BienType != value)
            {
                PlanInfos.BienType = value;
                if (value != BienEnum.OTHER)
                {
                    PutInfo("BienType", value.ToString());
                }
            }
        }

        /// <summary>
        /// Queued under "BienType" only while the type is OTHER.
        /// </summary>
        public void SetBienString(string value)
        {
            if (PlanInfos.BienString != value)
            {
                PlanInfos.BienString = value;
                if (PlanInfos.BienType == BienEnum.OTHER)
                {
                    PutInfo("BienType", value);
                }
            }
        }

        public void SetBienNumber(string value)
        {
            if (PlanInfos.BienNumber != value)
            {
                PlanInfos.BienNumber = value;
                PutInfo("Numero", value);
            }
        }

        /// <summary>
        /// Adds locally, then queues a Put with no old entry.
        /// </summary>
        public void AddBienAnnexe(Numero bienAnnexe)
        {
            PlanInfos.AdditionalNumeros.Add(bienAnnexe);
            UpdateBienAnnexe(bienAnnexe);
        }

        /// <summary>
        /// Finds the stored entry equal to the old one under NumeroComparer and overwrites it in
        /// place with Copy. If none matches, the list is left unchanged, but the change is still
        /// queued.
        /// </summary>
        public void ModifyBienAnnexe(Numero newbienAnnexe, Numero oldBienAnnexe)
        {
            var comparer = new NumeroComparer();
            var plan = PlanInfos.AdditionalNumeros.FirstOrDefault(an => comparer.Equals(an, oldBienAnnexe));
            if (plan != null)
            {
                plan.Copy(newbienAnnexe);
            }
            UpdateBienAnnexe(newbienAnnexe, oldBienAnnexe);
        }

        /// <summary>
        /// Removes the stored entry that NumeroComparer deems equal, which need not be the instance
        /// passed in. Its Delete is queued even when nothing matched.
        /// </summary>
        public void DeleteBienAnnexe(Numero bienAnnexe)
        {
            var comparer = new NumeroComparer();
            var plan = PlanInfos.AdditionalNumeros.FirstOrDefault(an => comparer.Equals(an, bienAnnexe));
            PlanInfos.AdditionalNumeros.Remove(plan);

            PlanInfosChanges.ChangeBienAnnexe(bienAnnexe, HttpMethod.Delete);
        }

        /// <summary>
        /// Same delete-old-key-then-put rule as UpdateBienAnnexe, applied to InfoComplementaire
        /// entries.
        /// </summary>
        void UpdateInfoComplementaire(InfoComplementaire newInfoComplementaire, InfoComplementaire oldInfoComplementaire = null)
        {
            if (oldInfoComplementaire != null && !oldInfoComplementaire.IsEmpty() && !newInfoComplementaire.HasSameKey(oldInfoComplementaire))
            {
                PlanInfosChanges.ChangeInfoComplementaire(oldInfoComplementaire, HttpMethod.Delete);
            }
            PlanInfosChanges.ChangeInfoComplementaire(newInfoComplementaire, HttpMethod.Put);
        }

        public void SetIsRepresented(bool value)
        {
            if (PlanInfos.IsRepresented != value)
            {
                PlanInfos.IsRepresented = value;
                PutInfo("IsRepresente", value);
            }
        }

        public void SetRepresentantName(string value)
        {
            if (PlanInfos.RepresentantName != value)
            {
                PlanInfos.RepresentantName = value;
                PutInfo("RepresentantNom", value);
            }
        }

        public void SetRepresentantFonction(string value)
        {
            if (PlanInfos.RepresentantFonction != value)
            {
                PlanInfos.RepresentantFonction = value;
                PutInfo("RepresentantFonction", value);
            }
        }

        public void SetIsAssisted(bool value)
        {
            if (PlanInfos.IsAssisted != value)
            {
                PlanInfos.IsAssisted = value;
                PutInfo("IsAssiste", value);
            }
        }

        public void SetAssistantName(string value)
        {
            if (PlanInfos.AssistantName != value)
            {
                PlanInfos.AssistantName = value;
                PutInfo("AssistantNom", value);
            }
        }

        public void SetAssistantFonction(string value)
        {
            if (PlanInfos.AssistantFonction != value)
            {
                PlanInfos.AssistantFonction = value;
                PutInfo("AssistantFonction", value);
            }
        }

        public void SetOwnerEmailReceptionAgreement(bool value)
        {
            if (PlanInfos.OwnerEmailReceptionAgreement != value)
            {
                PlanInfos.OwnerEmailReceptionAgreement = value;
                PutInfo("OwnerEmailReceptionAgreement", value);
            }
        }

        public void AddInfoComplementaire(InfoComplementaire infoComplementaire)
        {
            PlanInfos.AdditionalInfoComplementaires.Add(infoComplementaire);
            UpdateInfoComplementaire(infoComplementaire);
        }

        /// <summary>
        /// Matches with InfoComplementaireComparer and copies in place; the change is queued
        /// whether or not a stored entry matched.
        /// </summary>
        public void ModifyInfoComplementaire(InfoComplementaire newInfoComplementaire, InfoComplementaire oldInfoComplementaire)
        {
            var comparer = new InfoComplementaireComparer();
            var plan = PlanInfos.AdditionalInfoComplementaires.FirstOrDefault(ic => comparer.Equals(ic, oldInfoComplementaire));
            if (plan != null)
            {
                plan.Copy(newInfoComplementaire);
            }
            UpdateInfoComplementaire(newInfoComplementaire, oldInfoComplementaire);
        }

        /// <summary>
        /// The Delete is queued even when no stored entry matched the comparer.
        /// </summary>
        public void DeleteInfoComplementaire(InfoComplementaire infoComplementaire)
        {
            var comparer = new InfoComplementaireComparer();
            var plan = PlanInfos.AdditionalInfoComplementaires.FirstOrDefault(ic => comparer.Equals(ic, infoComplementaire));
            PlanInfos.AdditionalInfoComplementaires.Remove(plan);

            PlanInfosChanges.ChangeInfoComplementaire(infoComplementaire, HttpMethod.Delete);
        }

        /// <summary>
        /// Same delete-old-key-then-put rule as UpdateBienAnnexe, applied to ElementRemis entries.
        /// </summary>
        void UpdateElementRemis(ElementRemis.ElementRemis newElementRemis, ElementRemis.ElementRemis oldElementRemis = null)
        {
            if (oldElementRemis != null && !oldElementRemis.IsEmpty() && !newElementRemis.HasSameKey(oldElementRemis))
            {
                PlanInfosChanges.ChangeElementRemis(oldElementRemis, HttpMethod.Delete);
            }
            PlanInfosChanges.ChangeElementRemis(newElementRemis, HttpMethod.Put);
        }

        /// <summary>
        /// While the owner is the recipient, the name is stored locally but not queued, since
        /// "Destinataire" then carries "PROPRIETAIRE".
        /// </summary>
        public void SetDestinataire(string value)
        {
            if (PlanInfos.Destinataire != value)
            {
                PlanInfos.Destinataire = value;
                if(!PlanInfos.IsProprietaireDestinataire)
                    PutInfo("Destinataire", value);
            }
        }

        public bool GetIsProprietaireDestinataire()
        {
            return PlanInfos.IsProprietaireDestinataire;
        }

        /// <summary>
        /// Turning the flag on queues "PROPRIETAIRE" for "Destinataire". Turning it off queues
        /// nothing, so the stored Destinataire is only sent again after SetDestinataire is called
        /// with a different value.
        /// </summary>
        public void SetIsProprietaireDestinataire(bool value)
        {
            if (PlanInfos.IsProprietaireDestinataire != value)
            {
                PlanInfos.IsProprietaireDestinataire = value;
                if (value == true)
                    PutInfo("Destinataire", "PROPRIETAIRE");
            }
        }

        public void AddElementRemis(ElementRemis.ElementRemis elementRemis)
        {
            PlanInfos.AdditionalElementRemis.Add(elementRemis);
            UpdateElementRemis(elementRemis);
        }

        public void ModifyElementRemis(ElementRemis.ElementRemis newElementRemis, ElementRemis.ElementRemis oldElementRemis)
        {
            var comparer = new ElementRemisComparer();
            var plan = PlanInfos.AdditionalElementRemis.FirstOrDefault(ic => comparer.Equals(ic, oldElementRemis));
            if (plan != null)
            {
                plan.Copy(newElementRemis);
            }
            UpdateElementRemis(newElementRemis, oldElementRemis);
        }

        public void DeleteElementRemis(ElementRemis.ElementRemis elementRemis)
        {
            var comparer = new ElementRemisComparer();
            var plan = PlanInfos.AdditionalElementRemis.FirstOrDefault(ic => comparer.Equals(ic, elementRemis));
            PlanInfos.AdditionalElementRemis.Remove(plan);

            PlanInfosChanges.ChangeElementRemis(elementRemis, HttpMethod.Delete);
        }

        /// <summary>
        /// People are compared with Equals rather than by key. When a non-empty old client differs
        /// from the new one, its Delete is queued, and if neither has an Id, the new one gets a
        /// fresh Id from IdFactory. Example: editing a client whose Id is empty on both sides
        /// queues Delete old, assigns an Id, then queues Put new.
        /// </summary>
        void UpdateProprietaire(Client newClient, Client oldClient = null)
        {
            if (oldClient != null && !oldClient.IsEmpty() && !newClient.Equals(oldClient))
            {
                PlanInfosChanges.ChangeProprietaire(oldClient, HttpMethod.Delete);
                if (string.IsNullOrEmpty(oldClient.Id) && string.IsNullOrEmpty(newClient.Id))
                {
                    newClient.Id = IdFactory.CreateId(typeof(Client));
                }
            }
            PlanInfosChanges.ChangeProprietaire(newClient, HttpMethod.Put);
        }

        /// <summary>
        /// Same rule as UpdateProprietaire, applied to tenants through ChangeLocataire.
        /// </summary>
        void UpdateLocataire(Client newClient, Client oldClient = null)
        {
            if (oldClient != null && !oldClient.IsEmpty() && !newClient.Equals(oldClient))
            {
                PlanInfosChanges.ChangeLocataire(oldClient, HttpMethod.Delete);
                if (string.IsNullOrEmpty(oldClient.Id) && string.IsNullOrEmpty(newClient.Id))
                {
                    newClient.Id = IdFactory.CreateId(typeof(Client));
                }
            }
            PlanInfosChanges.ChangeLocataire(newClient, HttpMethod.Put);
        }

        /// <summary>
        /// Same rule as UpdateProprietaire, with new Ids created for the Gestionnaire type.
        /// </summary>
        void UpdateGestionnaire(Gestionnaire newClient, Gestionnaire oldClient = null)
        {
            if (oldClient != null && !oldClient.IsEmpty() && !newClient.Equals(oldClient))
            {
                PlanInfosChanges.ChangeGestionnaire(oldClient, HttpMethod.Delete);
                if (string.IsNullOrEmpty(oldClient.Id) && string.IsNullOrEmpty(newClient.Id))
                {
                    newClient.Id = IdFactory.CreateId(typeof(Gestionnaire));
                }
            }
            PlanInfosChanges.ChangeGestionnaire(newClient, HttpMethod.Put);
        }

        /// <summary>
        /// Queued as the enum name.
        /// </summary>
        public void SetTypeResidence(TypeResidence value)
        {
            if (PlanInfos.TypeResidence != value)
            {
                PlanInfos.TypeResidence = value;
                PutInfo("TypeResidence", value.ToString());
            }
        }

        /// <summary>
        /// No old client is passed, so UpdateProprietaire only queues a Put and never assigns an Id
        /// here.
        /// </summary>
        public void AddProprietaire(Client client)
        {
            PlanInfos.AdditionalProprietaires.Add(client);
            UpdateProprietaire(client);
        }

        public void AddLocataire(Client client)
        {
            PlanInfos.AdditionalLocataires.Add(client);
            UpdateLocataire(client);
        }

        public void AddGestionnaire(Gestionnaire client)
        {
            PlanInfos.AdditionalGestionnairesBiens.Add(client);
            UpdateGestionnaire(client);
        }

        /// <summary>
        /// Matches by Equals and queues the Delete even when no stored entry matched.
        /// </summary>
        public void DeleteProprietaire(Client client)
        {
            var plan = PlanInfos.AdditionalProprietaires.FirstOrDefault(ic => ic.Equals(client));
            PlanInfos.AdditionalProprietaires.Remove(plan);

            PlanInfosChanges.ChangeProprietaire(client, HttpMethod.Delete);
        }

        public void DeleteLocataire(Client client)
        {
            var plan = PlanInfos.AdditionalLocataires.FirstOrDefault(ic => ic.Equals(client));
            PlanInfos.AdditionalLocataires.Remove(plan);

            PlanInfosChanges.ChangeLocataire(client, HttpMethod.Delete);
        }

        public void DeleteGestionnaire(Gestionnaire client)
        {
            var plan = PlanInfos.AdditionalGestionnairesBiens.FirstOrDefault(ic => ic.Equals(client));
            PlanInfos.AdditionalGestionnairesBiens.Remove(plan);

            PlanInfosChanges.ChangeGestionnaire(client, HttpMethod.Delete);
        }

        /// <summary>
        /// The stored entry is found before UpdateProprietaire runs and is cloned from newClient
        /// afterwards. Any Id assigned in UpdateProprietaire is therefore already on newClient when
        /// Clone reads it.
        /// </summary>
        public void ModifyProprietaire(Client newClient, Client oldClient)
        {
            var plan = PlanInfos.AdditionalProprietaires.FirstOrDefault(ic => ic.Equals(oldClient));
            UpdateProprietaire(newClient, oldClient);
            if (plan != null)
            {
                plan.Clone(newClient);
            }
        }

        /// <summary>
        /// Same order as ModifyProprietaire: look up, queue the changes, then clone.
        /// </summary>
        public void ModifyLocataire(Client newClient, Client oldClient)
        {
            var plan = PlanInfos.AdditionalLocataires.FirstOrDefault(ic => ic.Equals(oldClient));
            UpdateLocataire(newClient, oldClient);
            if (plan != null)
            {
                plan.Clone(newClient);
            }
        }

        /// <summary>
        /// Same order as ModifyProprietaire, applied to the Gestionnaire list.
        /// </summary>
        public void ModifyGestionnaire(Gestionnaire newGestionnaire, Gestionnaire oldGestionnaire)
        {
            var plan = PlanInfos.AdditionalGestionnairesBiens.FirstOrDefault(ic => ic.Equals(oldGestionnaire));
            UpdateGestionnaire(newGestionnaire, oldGestionnaire);
            if (plan != null)
            {
                plan.Clone(newGestionnaire);
            }
        }
    }
}
