namespace BatMobile.Skeleton.Users
{
    /// <summary>
    /// Each area owns a block of 0x100 codes. The high byte picks the area and the low byte picks
    /// the right within it. For example, OBVOBEX_defect_write = 0x20A (522) is area 2, right 10. The
    /// values are written out explicitly, so reordering members keeps them. Changing a number
    /// changes which right a stored integer stands for. No member has the value 0, so
    /// default(ApplicationRights) matches none of the rights.
    /// </summary>
    public enum ApplicationRights
    {
        // Gestion des chantiers 
        Chantier_write = 1,     // Créer, modifier ou supprimer les fiches chantiers de sa verticale.
        Chantier_affect = 2, // Pouvoir échanger les chantiers et les places entre les users de sa verticale. 

        // Suivi des opérations (OPR) : 
        OPR_access = 0x100,  // Accès minimal pour tous les users? 
        OPR_write = 0x101,    // Annuler ou parrainer une opération qui n’est pas encore en statut « en attente de validation » (correction en attente d’envoi, toutes les autres corrections et nouveau bas).  
        OPR_correction = 0x102, // Pouvoir corriger une opération. 
        OPR_validation = 0x103, // Pouvoir valider une opération (ce droit sera le plus souvent attribué aux validateurs admin). 
        OPR_abort = 0x104, // Pouvoir abandonner une opération en « attente de validation » (depuis le read only). 
        OPR_pending = 0x105, // Pouvoir mettre en pause ou en attente RN pour une opération.
        OPR_remove = 0x106, // Pouvoir supprimer une OPR (BR, CO, RE, TX) ou une affaire chantier (AFF)

        // Gestion du POA : 
        OBVOBEX_access = 0x200,
        OBVOBEX_write = 0x201,    // Créer, annuler ou parrainer un dossier OBVOBEX depuis leur projet dans leur verticale.  
        OBVOBEX_correction = 0x202, // Pouvoir corriger un OBVOBEX. 
        OBVOBEX_validation = 0x203, // Pouvoir valider un OBVOBEX. 
        OBVOBEX_delivery = 0x204, // Pouvoir informer qu’un POA est livré à la poste ou au lotissement (ce droit sera le plus souvent attribué aux ASGU).  
        OBVOBEX_contacts_access = 0x205, // Pouvoir accéder aux contacts d’un OBVOBEX. 
        OBVOBEX_contacts_write = 0x206, // Créer ou corriger des contacts pour un OBVOBEX. 
        OBVOBEX_payment_access = 0x207, // Consulter les pièces de règlement sans pouvoir quittancer. 
        OBVOBEX_payment_write = 0x208, // Modifier les pièces de règlement pour pouvoir quittancer. 
        OBVOBEX_defect_access = 0x209, // Pouvoir accéder aux défauts pour un OBVOBEX (de son chantier). 
        OBVOBEX_defect_write = 0x20A, // Pouvoir modifier les défauts d’un POA (de son chantier). 
        OBVOBEX_abort = 0x20B, // Pouvoir abandonner un OBVOBEX en attente de validation (depuis le read only).  
        OBVOBEX_pending = 0x20C, // Pouvoir mettre en pause ou en attente RN pour un OBVOBEX. 
        OBVOBEX_defect_remove = 0x20D, // Pouvoir valider une réserve remarquée en défaut 

        // Notice technique ou Contrôle Ressources : 
        CR_access = 0x300, // Consulter la NT ou la CR en lecture seule 
        CR_write = 0x301, // Créer ou modifier une NT ou une CR. 
        CR_validation = 0x302, // Valider une NT ou une CR. 
        CR_editMode = 0x303, // Passer une NT ou une CR en mode édition. 

        // Bilan de fin de chantier : 
        Bilan_access = 0x400, // Consulter un bilan de FdC en lecture seule
        Bilan_write = 0x401,  // Créer ou modifier un bilan de fin de chantier, pouvoir le marquer comme « finalisé » (Le validateur de niveau 1, le plus souvent attribué aux CDT ou plus haut) 
        Bilan_validation = 0x402,   // Pouvoir valider le bilan de fin de chantier (Le validateur niveau 2 réservé à l’administration) 

        // GED : 
        GED_access = 0x500, // Consultation des documents de la GED (lecture simple) 
        GED_write = 0x501, // Pop-up d’ajout de document dans la GED 

        // Montage des chantiers : 
        Decoupage_access = 0x600, // Accès à l’onglet NA_DOT (Onglet NATURE) et à l’onglet TRAN (Onglet TRANSFORMATION) 
        Decoupage_write = 0x601, // Possibilité de modifier les informations sur les onglets NATURE et TRANSFORMATION 

        // Onglet montage
        Montage_access = 0x700, // Accès à l’onglet AMO_DOT (Onglet AMONTAGE) 
        Montage_write = 0x701, // Modification des montages (PE, SS) 
        Montage_invitation = 0x702, // Affectation du sack_COL et sack_N1 pour le montage
        Montage_manageRemarks = 0x703, // Modifier les montages à l'état "A faire"

        // Onglet DECOUPAGE
        GDC_access = 0x800, // Accès à l’onglet VD_GDC (Onglet DECOUPAGE) 
        GDC_write = 0x801, // Modification du GDC 
        GDC_correction = 0x802, // Pouvoir corriger un GDC 
        GDC_validation = 0x803, // Pouvoir valider un GDC (ASGU) 
        GDC_abort = 0x804, // Pouvoir abandonner un GDC en attente de validation (depuis le read only). 
        GDC_pending = 0x805, // Pouvoir mettre en pause ou en attente RN pour un GDC. 
        GDC_remove = 0x806, // Pouvoir supprimer un GDC 

        // Onglet CONCEPTION 
        BIM_access = 0x900, // Accès à l’onglet VD_BIM (Onglet CONCEPTION) 
        BIM_write = 0x901, // Modification de la CONCEPTION 

        // Autres
        Audit_access = 0xA00,  // Accès au module Audit
        Audit_write = 0xA01,   // Pouvoir saisir des audits en routines
        Audit_composition = 0xA02, // Preuve de composition

        /// <summary>
        /// 0xAff is the last code of the 0xA block it shares with the Audit rights. Further Audit
        /// codes have to stay below it to remain distinct.
        /// </summary>
        SiteGroup_write = 0xAff,    // Créer, modifier ou supprimer les fiches chantiers et espaces chantiers verticaux/ranges de sa verticale.
        /// <summary>
        /// 0xB00 starts the 0xB block, so the two SiteGroup rights fall in different blocks.
        /// </summary>
        SiteGroup_affect = 0xB00, // Pouvoir échanger les chantiers et les places entre les users de ses verticaux/ranges. 

    }
}
