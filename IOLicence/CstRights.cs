namespace IOLicence
{
    using System.ComponentModel;
    using LoadResources;

    /// <summary>
    /// Enumerateur des interdictions des fonctions/droits pour un utilisateur
    /// Ci-contre il y a rappel des droits généraux possibles et des droits
    /// les plus utilisés
    /// </summary>
    public enum CSTRights
    {
        /// <summary>
        /// Aucun droits n'est nécessaire pour effectuer la fonction
        /// </summary>
        [Description("")]
        NoRightsNeeded = 0,
        /// <summary>
        /// Le droit d'avoir une connexion est nécessaire pour effectuer la fonction
        /// </summary>
        [Description("")]
        Connected = 1,
        /// <summary>
        /// Aucune connexion est nécessaire pour effectuer la fonction
        /// </summary>
        [Description("")]
        NeverAccess = 2,

        /// <summary>
        /// Droit de changement des droits des utilsiateurs (pas possible de se donner plus de droits que l'on a)
        /// </summary>
        [Description("Pouvoir changer les droits des autres utilisateurs (ne peut pas donner plus de droits qu'à lui-même)")]
        [Category("Administration")]
        Admin_ChangeOtherRigths = 3,

        /// <summary>
        /// Droit à la modification des profils utilisateurs
        /// </summary>
        [Category("Administration")]
        [Description("Pouvoir modifier les profils des utilisateurs")]
        Admin_ChangeProfils = 4,
        /// <summary>
        /// Droit pour rechercher et mettre à jour le logiciel
        /// </summary>
        [Category("Administration")]
        [Description("Pouvoir rechercher et mettre à jour le logiciel")]
        Admin_SearchUpdates = 5,

        /// <summary>
        /// Droit pour tuer d'autre utilisateurs connectés
        /// </summary>
        [Description("Pouvoir administrer et modérer les utilisateurs connectés")]
        [Category("Administration")]
        Admin_KillUsers = 6,
        /// <summary>
        /// Droit pour arrêter le service de réplication
        /// </summary>
        [Category("Administration\\Réplication")]
        [Description("Pouvoir tuer le service de réplication")]
        Admin_StopService = 7,
        /// <summary>
        /// Droit pour configurer la réplication
        /// </summary>
        [Description("Pouvoir configurer le schéma de réplication")]
        [Category("Administration\\Réplication")]
        Admin_ConfigRep = 8,
        /// <summary>
        /// Droit pour mettre en pause l'envoi
        /// </summary>
        [Category("Administration\\Réplication")]
        [Description("Pouvoir mettre en pause l'envoi des données au service supérieur")]
        Admin_PauseSend = 9,
        /// <summary>
        /// Droit pour mettre en pause la réception
        /// </summary>
        [Description("Pouvoir mettre en pause la réception des données du service supérieur")]
        [Category("Administration\\Réplication")]
        Admin_PauseReceive = 10,
        /// <summary>
        /// Droit pour configurer les groupes de magasins
        /// </summary>
        [Category("Administration\\Réplication")]
        [Description("Pouvoir créer et modifier les groupes de magasins")]
        Admin_ConfigGroupesMag = 312,
        /// <summary>
        /// Droit pour monitorer la réplication
        /// </summary>
        [Category("Administration\\Réplication")]
        [Description("Pouvoir consulter l'état de la réplication")]
        Admin_ViewRep = 213,
        /// <summary>
        /// Droit pour régénérer les jetons
        /// </summary>
        [Description("Pouvoir regénérer les jetons (en cas de perte)")]
        [Category("Administration\\Réplication")]
        Admin_RegenerateToken = 163,
        /// <summary>
        /// Droit pour lancer la resynchronisation
        /// </summary>
        [Description("Pouvoir déclencher une resynchronisation générale de la base")]
        [Category("Administration\\Réplication")]
        Admin_Resync = 164,
        /// <summary>
        /// Droit pour lancer la resynchronisation locale
        /// </summary>
        [Category("Administration\\Réplication")]
        [Description("Pouvoir déclencher une synchronisation locale du service de réplication")]
        Admin_LocalResync = 258,

        /// <summary>
        /// Droit pour changer les mots de passe des autres utilisateurs
        /// </summary>
        [Category("Administration")]
        [Description("Autorisation de changer les mots de passe des utilisateurs")]
        Admin_ChangePassword = 165,
        /// <summary>
        /// Droit pour sauvegarder la base.
        /// </summary>
        [Category("Administration")]
        [Description("Autorisation d'effectuer une sauvegarde de la base de données")]
        Admin_SaveBDD = 176,
        /// <summary>
        /// Droit pour restaurer la base.
        /// </summary>
        [Description("Autorisation de restaurer la base de données")]
        [Category("Administration")]
        Admin_RestoreBDD = 217,
        /// <summary>
        /// Gestion de l'isolation du service de réplication
        /// </summary>
        [Description("Pouvoir contrôler l'isolation du service de réplication")]
        [Category("Administration")]
        Admin_ControlIsolation = 238,
        /// <summary>
        /// Droit pour diffusion des messages instantanés
        /// </summary>
        [Description("Pouvoir diffuser des messages instantanés")]
        [Category("Administration")]
        Admin_SayMsg = 177,
        /// <summary>
        /// Droit pour changer les paramétrages machines
        /// </summary>
        [Category("Administration\\Paramétrage")]
        [Description("Pouvoir changer les paramétrages d'une machine")]
        Admin_ParamChange_Machine = 182,
        /// <summary>
        /// Droit pour changer les paramétrages sites
        /// </summary>
        [Description("Pouvoir changer les paramétrages systèmes d'un site")]
        [Category("Administration\\Paramétrage")]
        Admin_ParamChange_Site = 183,
        /// <summary>
        /// Droit pour changer les paramétrages globaux
        /// </summary>
        [Description("Pouvoir changer les paramétrages systèmes globaux")]
        [Category("Administration\\Paramétrage")]
        Admin_ParamChange_Bdd = 184,
        /// <summary>
        /// Droit pour consulter les tâches automatisées
        /// </summary>
        [Category("Administration\\Paramétrage")]
        [Description("Pouvoir consulter les tâches automatisées")]
        Admin_TacheCron_Read = 205,
        /// <summary>
        /// Droit pour changer les tâches automatisées
        /// </summary>
        [Description("Pouvoir changer les tâches automatisées")]
        [Category("Administration\\Paramétrage")]
        Admin_TacheCron_Write = 206,
        /// <summary>
        /// Droit pour modifier les enregistrements fantômes
        /// </summary>
        [Description("Pouvoir modifier les enregistrements fantômes")]
        [Category("Administration\\Paramétrage")]
        Admin_Fantome = 212,
        /// <summary>
        /// Droit pour importer ou exporter son thème graphique
        /// </summary>
        [Category("Administration\\Paramétrage")]
        [Description("Pouvoir importer ou exporter son thème graphique")]
        ImportExport_Themes = 219,
        /// <summary>
        /// Gestion des droits de configurer les spécifiques
        /// </summary>
        [Category("Administration\\Paramétrage")]
        [Description("Droits sur la gestion des spécifiques")]
        Specifique = 252,
        /// <summary>
        /// Droit pour administrer les groupes d'utilisateurs
        /// </summary>
        [Category("Administration")]
        [Description("Pouvoir administrer les groupes d'utilisateurs")]
        GroupeDroits = 313,
        /// <summary>
        /// GererSGBD
        /// </summary>
        [Category("Administration")]
        [Description("")]
        Admin_Update_SGBD = 334,

        /// <summary>
        /// Pour envoyer à tout le monde
        /// </summary>
        [Description("Pouvoir envoyer un message à tout le monde")]
        [Category("Messagerie interne")]
        NoIMailRestrictions = 310,
        /// <summary>
        /// Pour créer une liste de diffusion
        /// </summary>
        [Category("Messagerie interne")]
        [Description("Pouvoir créer et administrer des listes de diffusions publiques")]
        CreerListeDiffusionPublique = 311,

        /// <summary>
        /// Pour envoyer des sms
        /// </summary>
        [Description("Pouvoir envoyer des SMS si une passerelle est renseignée")]
        [Category("Messagerie interne")]
        EnvoiSMS = 347,

        /// <summary>
        /// Droit pour modifier un rapport managé
        /// </summary>
        [Category("Gestionnaire d'éditions")]
        [Description("Pouvoir créer, modifier ou supprimer des analyses publiques")]
        ManagedReport_Manage = 11,
        /// <summary>
        /// Droit pour ajouter des données dans un rapport managé
        /// </summary>
        [Description("Pouvoir ajouter des données à une édition")]
        [Category("Gestionnaire d'éditions")]
        ManagedReport_AddData = 12,
        /// <summary>
        /// Droit sur les éléments des rapports managé
        /// </summary>
        [Description("Pouvoir créer, modifier ou supprimer des éléments d'analyses")]
        [Category("Gestionnaire d'éditions")]
        ManagedReport_ManageReportElements = 13,
        /// <summary>
        /// Boite de requête
        /// </summary>
        [Category("Gestionnaire d'éditions")]
        [Description("Exécuteur de requête")]
        ManagedReport_RequeteSQL = 197,
        /// <summary>
        /// Droit sur les éléments des rapports managé
        /// </summary>
        [Description("Gestionnaire d'éditions")]
        [Category("Gestionnaire d'éditions")]
        ManagedReport_GestionEdition = 198,
        /// <summary>
        /// Edition en graphique
        /// </summary>
        [Description("Statistique par graphiques")]
        [Category("Gestionnaire d'éditions")]
        ManagedReport_Graphique = 199,
        /// <summary>
        /// Export des données des Listes managés
        /// </summary>
        [Description("Pouvoir exporter les données des listes au format CSV ou XML")]
        PermitBrowseDataExportation = 14,

        /// <summary>
        /// Droits pour sortir des étiquettes
        /// </summary>
        [Description("Pouvoir sortir les étiquettes")]
        [Category("Etiquettes et bons")]
        AllowEtiquette = 159,
        /// <summary>
        /// Droits pour sortir des bons de cde
        /// </summary>
        [Description("Pouvoir sortir les bons de commandes")]
        [Category("Etiquettes et bons")]
        AllowEditBonCde = 160,
        /// <summary>
        /// Droits pour sortir des bons de livraisons
        /// </summary>
        [Description("Pouvoir sortir les bons de mouvements")]
        [Category("Etiquettes et bons")]
        AllowEditBonLiv = 161,
        /// <summary>
        /// Droits pour sortir des bons de transferts
        /// </summary>
        [Category("Etiquettes et bons")]
        [Description("Pouvoir sortir les bons de transferts")]
        AllowEditBonTra = 162,

        /// <summary>
        /// Utilisation de la fonction de réservations
        /// </summary>
        [Description("Consultation des réservations, devis ou commande client")]
        [Category("Consultation des données")]
        Params_ReadReservation = 288,
        /// <summary>
        /// Utilisation des cartes prépayées
        /// </summary>
        [Description("Consultation des cartes pré-payées")]
        [Category("Consultation des données")]
        Params_ReadCartePaie = 281,
        /// <summary>
        /// Utilisation des tickets services
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des tickets services")]
        Params_ReadTicketService = 346,
        /// <summary>
        /// Utilisation de la comptabilité
        /// </summary>
        [Description("Consultation des comptes de comptabilité")]
        [Category("Consultation des données")]
        Params_ReadCompta = 277,

        /// <summary>
        /// Droit de lecture des listes de remise en banque
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des listes de remise en banque")]
        Params_ReadListeRemiseBanque = 275,
        /// <summary>
        /// Droit de lecture des comptes bancaires
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des comptes bancaires")]
        Params_ReadCptBanque = 273,
        /// <summary>
        /// Droit de lecture des banques
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des banques")]
        Params_ReadBanque = 270,

        /// <summary>
        /// Droit de lecture des Taxes
        /// </summary>
        [Description("Consultation des taxes")]
        [Category("Consultation des données")]
        Params_ReadTaxe = 15,
        /// <summary>
        /// Droit de lecture des saisons
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des saisons")]
        Params_ReadSaison = 16,
        /// <summary>
        /// droit de lecture des grilles de tailles
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des grilles de tailles")]
        Params_ReadGT = 17,
        /// <summary>
        /// Droit de lecture des themes (Mots clés)
        /// </summary>
        [Description("Consultation des mots clés de produits")]
        [Category("Consultation des données")]
        Params_ReadTheme = 18,
        /// <summary>
        /// Droit de lecture des catégories
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des catégories")]
        Params_ReadCategorie = 19,
        /// <summary>
        /// Droit de lecture sur les niveaux
        /// </summary>
        [Description("Consultation des niveaux de déclinaisons")]
        [Category("Consultation des données")]
        Params_ReadNiveau = 20,
        /// <summary>
        /// Droit de lecture sur les sociétés
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des sociétés")]
        Params_ReadSociete = 21,
        /// <summary>
        /// Droit de lecture sur les magasins
        /// </summary>
        [Description("Consultation des magasins/boutiques")]
        [Category("Consultation des données")]
        Params_ReadMagasin = 22,
        /// <summary>
        /// Droit de lecture sur les RfS
        /// </summary>
        [Description("Consultation des sous-familles")]
        [Category("Consultation des données")]
        Params_ReadRFS = 23,
        /// <summary>
        /// Droit de lecture sur les fournisseurs
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des fournisseurs")]
        Params_ReadFournisseur = 24,
        /// <summary>
        /// Droit de lecture sur les contacts fournisseurs
        /// </summary>
        [Description("Consultation des contacts fournisseurs")]
        [Category("Consultation des données")]
        Params_ReadContactFournisseur = 25,
        /// <summary>
        /// Droit de lecture sur les marques
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des marques")]
        Params_ReadMarque = 26,
        /// <summary>
        /// Droit de lecture sur les contacts des marques
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des contacts marques")]
        Params_ReadContactMarque = 27,
        /// <summary>
        /// Droit de lecture sur les vendeurs
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des vendeurs")]
        Params_ReadVendeur = 28,
        /// <summary>
        /// Droit de lecture sur les pays
        /// </summary>
        [Description("Consultation des pays")]
        [Category("Consultation des données")]
        Params_ReadPays = 29,
        /// <summary>
        /// Droit de lecture sur les monnaies
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des monnaies")]
        Params_ReadMonnaies = 30,
        /// <summary>
        /// Droit de lecture sur les collections
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des collections")]
        Params_ReadCollection = 31,
        /// <summary>
        /// Droit de lecture sur les parités
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des parités")]
        Params_ReadParite = 32,
        /// <summary>
        /// Droit de lecture sur les étiquettes
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des formats d\'étiquettes")]
        Params_ReadEtiquette = 33,
        /// <summary>
        /// droit de lecture sur les CPs
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des codes postaux")]
        Params_ReadCP = 34,
        /// <summary>
        /// droit de lecture sur les secteurs com
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des secteurs commerciaux")]
        Params_ReadSecteurCom = 35,

        /// <summary>
        /// Droit de lecture sur les tarifications
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des tarifications")]
        Params_ReadTarifications = 188,
        /// <summary>
        /// droit de lecture des grilles quantitatives
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des grilles quantitatives")]
        Params_ReadGtQte = 190,
        /// <summary>
        /// droit de lecture des règlements
        /// </summary>
        [Description("Consultation des règlements")]
        [Category("Consultation des données")]
        Params_ReadReglement = 192,
        /// <summary>
        /// droit de lecture des grilles de niveaux
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation des grilles de niveaux")]
        Params_ReadGrilleNiveau = 208,
        /// <summary>
        /// Droit de consulter la fiche stock
        /// </summary>
        [Category("Consultation des données")]
        [Description("Consultation de la fiche stock")]
        Params_ReadFicheStock = 210,

        /// <summary>
        /// Droit de modification sur les réservations
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des réservations, devis ou commande client")]
        Params_WriteReservation = 289,
        /// <summary>
        /// Droit de modification sur les cartes prépayées
        /// </summary>
        [Description("Ajout, modification, suppression des cartes pré-payées")]
        [Category("Paramétrage de la base")]
        Params_WriteCartePaie = 282,
        /// <summary>
        /// Droit de modification sur les tickets services
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des tickets de services")]
        Params_WriteTicketService = 345,
        /// <summary>
        /// Droit de modification sur les comptes de comptabilité
        /// </summary>
        [Description("Ajout, modification, suppression des comptes de comptabilité")]
        [Category("Paramétrage de la base")]
        Params_WriteCompta = 278,

        /// <summary>
        /// Droit de modification sur les listes de remise en banque
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des listes de remises en banques")]
        Params_WriteListRemiseBanque = 274,
        /// <summary>
        /// Droit de modification sur les comptes bancaires
        /// </summary>
        [Description("Ajout, modification, suppression des comptes bancaires")]
        [Category("Paramétrage de la base")]
        Params_WriteCptBanque = 272,
        /// <summary>
        /// Droit de modification sur les banques
        /// </summary>
        [Description("Ajout, modification, suppression des banques")]
        [Category("Paramétrage de la base")]
        Params_WriteBanque = 271,

        /// <summary>
        /// Droit de modification sur les Taxes
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des taxes")]
        Params_WriteTaxe = 36,
        /// <summary>
        /// Droit de modification sur les saisons
        /// </summary>
        [Description("Ajout, modification, suppression des saisons")]
        [Category("Paramétrage de la base")]
        Params_WriteSaison = 37,
        /// <summary>
        /// droit de modification sur les grilles de tailles
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des grilles de tailles")]
        Params_WriteGT = 38,
        /// <summary>
        /// Droit de modification sur les themes (Mots clés)
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des mots clés de produits")]
        Params_WriteTheme = 39,
        /// <summary>
        /// Droit de modification sur les catégories
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des catégories")]
        Params_WriteCategorie = 40,
        /// <summary>
        /// Droit de modification sur les niveaux
        /// </summary>
        [Description("Ajout, modification, suppression des niveaux de déclinaisons")]
        [Category("Paramétrage de la base")]
        Params_WriteNiveau = 41,
        /// <summary>
        /// Droit de modification sur les sociétés
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des sociétés")]
        Params_WriteSociete = 42,
        /// <summary>
        /// Droit de modification sur les magasins
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des magasins/boutiques")]
        Params_WriteMagasin = 43,
        /// <summary>
        /// Droit de modification sur les RfS
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des sous-familles")]
        Params_WriteRFS = 44,
        /// <summary>
        /// Droit de modification sur les fournisseurs
        /// </summary>
        [Description("Ajout, modification, suppression des fournisseurs")]
        [Category("Paramétrage de la base")]
        Params_WriteFournisseur = 45,
        /// <summary>
        /// Droit de modification sur les contacts fournisseurs
        /// </summary>
        [Description("Ajout, modification, suppression des contacts fournisseurs")]
        [Category("Paramétrage de la base")]
        Params_WriteContactFournisseur = 46,
        /// <summary>
        /// Droit de modification sur les marques
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des marques")]
        Params_WriteMarque = 47,
        /// <summary>
        /// Droit de modification sur les contacts des marques
        /// </summary>
        [Description("Ajout, modification, suppression des contacts de marques")]
        [Category("Paramétrage de la base")]
        Params_WriteContactMarque = 48,
        /// <summary>
        /// Droit de Modification sur les vendeurs
        /// </summary>
        [Description("Ajout, modification, suppression des vendeurs")]
        [Category("Paramétrage de la base")]
        Params_WriteVendeur = 49,
        /// <summary>
        /// Droit de Modification sur les pays
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des pays")]
        Params_WritePays = 50,
        /// <summary>
        /// Droit de Modification sur les monnaies
        /// </summary>
        [Description("Ajout, modification, suppression des monnaies")]
        [Category("Paramétrage de la base")]
        Params_WriteMonnaies = 51,
        /// <summary>
        /// Droit de Modification sur les collections
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des collections")]
        Params_WriteCollection = 52,
        /// <summary>
        /// Droit de Modification sur les parités
        /// </summary>
        [Description("Ajout, modification, suppression des parités")]
        [Category("Paramétrage de la base")]
        Params_WriteParite = 53,
        /// <summary>
        /// Droit de Modification sur les étiquettes
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des formats d\'étiquettes")]
        Params_WriteEtiquette = 54,
        /// <summary>
        /// droit de Modification sur les CPs
        /// </summary>
        [Description("Ajout, modification, suppression des codes postaux")]
        [Category("Paramétrage de la base")]
        Params_WriteCP = 55,
        /// <summary>
        /// droit de Modification sur les secteurs com
        /// </summary>
        [Description("Ajout, modification, suppression des secteurs commerciaux")]
        [Category("Paramétrage de la base")]
        Params_WriteSecteurCom = 56,

        /// <summary>
        /// Droit de Modification sur les tarifications
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des tarifications")]
        Params_WriteTarifications = 189,
        /// <summary>
        /// droit de Modification sur les grilles quantitatives
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des grilles quantitatives")]
        Params_WriteGtQte = 191,
        /// <summary>
        /// droit de Modification sur les règlements
        /// </summary>
        [Description("Ajout, modification, suppression des règlements")]
        [Category("Paramétrage de la base")]
        Params_WriteReglement = 193,
        /// <summary>
        /// droit de Modification sur les grilles de niveaux
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des grilles de niveaux")]
        Params_WriteGrilleNiveau = 209,
        /// <summary>
        /// Droit de modifier la fiche stock
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Ajout, modification, suppression des modèles dans la fiche stock")]
        Params_WriteFicheStock = 211,

        /// <summary>
        /// Droit de lecture sur les cartes clients
        /// </summary>
        [Description("Consultation des cartes clients")]
        [Category("Fichier client")]
        Client_ReadCarte = 262,
        /// <summary>
        /// Droit de modification sur les cartes clients
        /// </summary>
        [Description("Modification des cartes clients")]
        [Category("Fichier client")]
        Client_WriteCarte = 263,
        /// <summary>
        /// Droit de lecture sur les achats clients
        /// </summary>
        [Description("Consultation des achats clients")]
        [Category("Fichier client")]
        Client_ReadAchats = 57,
        /// <summary>
        /// Droit de lecture sur les comptes clients
        /// </summary>
        [Category("Fichier client")]
        [Description("Consultation des comptes clients")]
        Client_ReadCompte = 58,
        /// <summary>
        /// Droit de modification sur les comptes clients
        /// </summary>
        [Description("Modification des comptes clients")]
        [Category("Fichier client")]
        Client_WriteCompte = 59,
        /// <summary>
        /// Droit de modification sur les achats clients
        /// </summary>
        [Description("Modification des achats clients")]
        [Category("Fichier client")]
        Client_WriteAchats = 187,
        /// <summary>
        /// Droit de lecture sur les membres clients
        /// </summary>
        [Category("Fichier client")]
        [Description("Consultation des membres clients")]
        Client_ReadMembres = 60,
        /// <summary>
        /// Droit de modification sur les membres clients
        /// </summary>
        [Description("Saisie des membres clients")]
        [Category("Fichier client")]
        Client_WriteMembres = 61,
        /// <summary>
        /// Droit de lecture sur les mémos
        /// </summary>
        [Category("Fichier client")]
        [Description("Consultation des mémos sur les clients")]
        Client_ReadMemo = 62,
        /// <summary>
        /// Droit de modification sur les mémos
        /// </summary>
        [Category("Fichier client")]
        [Description("Saisie et modification des mémos sur les clients")]
        Client_WriteMemo = 63,
        /// <summary>
        /// Droit de sortir des factures clients
        /// </summary>
        [Description("Edition de factures clients")]
        [Category("Fichier client")]
        Client_Factures = 157,
        /// <summary>
        /// Droit de sortir la balance clients
        /// </summary>
        [Category("Fichier client")]
        [Description("Edition de la balance clients")]
        Client_Balance = 268,
        /// <summary>
        /// Droit de sortir des relevés clients
        /// </summary>
        [Category("Fichier client")]
        [Description("Edition des relevés de compte clients")]
        Client_Releve = 269,
        /// <summary>
        /// Droit de modifier l'émetteur de la facture
        /// </summary>
        [Description("Autorisation de modifier l\'émetteur des factures")]
        [Category("Fichier client")]
        Client_FacturesModifEmetteur = 158,
        /// <summary>
        /// Droit de manipuler les types des cartes
        /// </summary>
        [Category("Fichier client")]
        [Description("Manipulation des types cartes et de leurs paramètrages")]
        Client_ParametrageCarte = 195,
        /// <summary>
        /// Droit de gérer les chèques argents autos
        /// </summary>
        [Description("Gestion des chèques cadeaux en automatique")]
        [Category("Fichier client")]
        Client_ChequeAuto = 196,

        /// <summary>
        /// Droit pour saisir une remise sans justificatif
        /// </summary>
        [Description("Autoriser la saisie de remise sans justificatif")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_ReSansjustificatif = 335,
        /// <summary>
        /// Vente d'article non connu
        /// </summary>
        [Description("Autoriser les ventes d\'articles inexistants")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_VteInexistant = 315,
        /// <summary>
        /// Question - Vente d'article non connu
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser les ventes d\'articles Inexistants")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_VteInexistant = 316,
        /// <summary>
        /// Vente d'article quarantaine
        /// </summary>
        [Description("Autoriser les ventes d\'articles en quarantaine")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_vtequarantaine = 317,
        /// <summary>
        /// Question - Vente d'article quarantaine
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser les ventes d\'articles en quarantaine")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_vtequarantaine = 318,
        /// <summary>
        /// Vente d'article sans stock
        /// </summary>
        [Description("Autoriser les ventes d\'articles sans stock")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_VteSansStock = 319,
        /// <summary>
        /// Question - Vente d'article sans stock
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser les ventes d\'articles sans stock")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_VteSansStock = 320,
        /// <summary>
        /// Vente d'article sous-famille
        /// </summary>
        [Description("Autoriser les ventes sous-famille")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_VteRFS = 321,
        /// <summary>
        /// Question - Vente d'article sous-famille
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser les ventes sous-famille")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_VteRFS = 322,
        /// <summary>
        /// Droit de saisie de remboursement
        /// </summary>
        [Description("Autoriser les remboursements")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_Remboursement = 306,
        /// <summary>
        /// Question - droit de saisie remboursement
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser les remboursements")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_Remboursement = 307,
        /// <summary>
        /// Droit de saisir un fond de caisse
        /// </summary>
        [Description("Autoriser la création du fond de caisse")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_CreatFondC = 304,
        /// <summary>
        /// Question - Droit de saisir un fond de caisse
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la création du fond de caisse")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_CreatFondC = 305,
        /// <summary>
        /// Droit de (re)charer une carte prépayée
        /// </summary>
        [Description("Autoriser la recharge des cartes pré-payées")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_RPP = 284,
        /// <summary>
        /// Question - Droit de (re)charger une carte prépayée
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la recharge des cartes pré-payées")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RPP = 285,
        /// <summary>
        /// Droit de payer par carte prépayée
        /// </summary>
        [Description("Autoriser le paiement par cartes pré-payées")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_CPP = 286,
        /// <summary>
        /// Question - Droit de payer par carte prépayée
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser le paiement par cartes pré-payées")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_CPP = 287,
        /// <summary>
        /// Droit d'avoir les modèles sur les tickets de Caisse
        /// </summary>
        [Description("Edition des modèles vendus sur imprimante ticket")]
        [Category("Module de vente\\Autorisation")]
        EditionModeles = 279,
        /// <summary>
        /// Droit de lecture sur les remises en banque
        /// </summary>
        [Category("Module de vente\\Autorisation")]
        [Description("Lecture des remises en banques")]
        RemiseBanque_Read = 266,
        /// <summary>
        /// Droit de modification sur les remises en banque
        /// </summary>
        [Category("Module de vente\\Autorisation")]
        [Description("Modification des remises en banques")]
        RemiseBanque_Write = 267,
        /// <summary>
        /// Droit d'affichage de l'indice sur qté grille de prix
        /// </summary>
        [Description("Autoriser l\'affichage de l\'indice")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_Indice = 261,
        /// <summary>
        /// Question - droit de valider les codes TPE
        /// </summary>
        [Category("Module de vente\\Demande de confirmation")]
        [Description("Ne demander aucun mot de passe pour forcer la validation sur les TPE")]
        Question_ForceTPE = 256,
        /// <summary>
        /// Droit de valider les codes TPE
        /// </summary>
        [Category("Module de vente\\Autorisation")]
        [Description("Forcer la validation sur les TPE")]
        ForceTPE = 257,

        /// <summary>
        /// Droit pour la lecture des lots
        /// </summary>
        [Category("Module de vente")]
        [Description("Consultation des lots, ventes quantitatives et promotions")]
        Lot_Read = 253,
        /// <summary>
        /// droit pour la saisie des lots
        /// </summary>
        [Description("Saisie des lots, ventes quantitatives et promotions")]
        [Category("Module de vente")]
        Lot_Write = 254,

        /// <summary>
        /// Droit de lecture sur les ventes
        /// </summary>
        [Description("Consultation des ventes")]
        [Category("Module de vente")]
        Ventes_Read = 64,
        /// <summary>
        /// Droit de saisie des ventes
        /// </summary>
        [Category("Module de vente")]
        [Description("Saisie des ventes")]
        Ventes_Write = 65,
        /// <summary>
        /// Droit de lecture sur les objectifs des vendeurs
        /// </summary>
        [Description("Consultation des objectifs")]
        [Category("Module de vente")]
        Ventes_ReadObjectif = 66,
        /// <summary>
        /// Droit de saisie sur les objectifs des vendeurs
        /// </summary>
        [Description("Saisie des objectifs")]
        [Category("Module de vente")]
        Ventes_WriteObjectif = 67,
        /// <summary>
        /// Droit d'avoir l'édition du Z de caisse
        /// </summary>
        [Category("Module de vente")]
        [Description("Edition du Z")]
        EditZ = 245,
        /// <summary>
        /// Droit d'avoir l'édition du brouillard de caisse
        /// </summary>
        [Category("Module de vente")]
        [Description("Edition du brouillard")]
        EditBrouillard = 246,
        /// <summary>
        /// Droit d'avoir l'édition de la feuille de journée
        /// </summary>
        [Description("Edition de la feuille de journée")]
        [Category("Module de vente")]
        EditFeuilleJournee = 314,
        /// <summary>
        /// Droit de mise à jour compta
        /// </summary>
        [Category("Module de vente")]
        [Description("Mise à jour des ventes")]
        MiseAJourVente = 247,
        /// <summary>
        /// Droit d'édition du CA RFS V
        /// </summary>
        [Description("C.A. Par Rayon/Famille/Sous-famille et vendeur")]
        [Category("Module de vente")]
        CaRFSV = 248,
        /// <summary>
        /// Droit d'édition du CA général
        /// </summary>
        [Category("Module de vente")]
        [Description("C.A. Général")]
        CaGeneral = 249,
        /// <summary>
        /// Droit d'édition du CA par tranche horaire
        /// </summary>
        [Category("Module de vente")]
        [Description("C.A. Par tranche horaires")]
        CaTrancheHoraire = 250,
        /// <summary>
        /// Droit d'accès à l'analyse des chiffres
        /// </summary>
        [Category("Module de vente")]
        [Description("Analyse C.A.")]
        Ventes_CA = 251,

        /// <summary>
        /// Droit de modifier une vente déjà effectuée
        /// Q:Autres journées que du jour
        /// </summary>
        [Description("D\'une journée de vente autre qu\'aujourd\'hui")]
        [Category("Module de vente\\Autorisation\\Autorisation de modification")]
        Modif_Ventes = 68,
        /// <summary>
        /// Question - droit de modifier une vente déjà effectuée
        /// </summary>
        [Description("Ne demander aucun mot de passe pour modifier une journée de vente autre qu\'aujourd\'hui")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_Ventes = 82,
        /// <summary>
        /// Droit de voir le prix d'achat dans les grilles de données
        /// </summary>
        [Description("Voir le prix d'achat dans les grilles de données")]
        [Category("Consultation des données\\Données sensibles de la fiche stock")]
        PaFicheST = 244,

        /// <summary>
        /// Maintenance - Cas ou un client est débité par erreur.
        /// </summary>
        [Description("Correction d\'un débit")]
        [Category("Module de vente\\Autorisation\\Autorisation de modification")]
        Modif_CorrectionVentes = 178,
        /// <summary>
        /// Question - Maintenance - Cas ou un client est débité par erreur.
        /// </summary>
        [Description("Ne demander aucun mot de passe pour la correction d\'un débit")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_CorrectionVentes = 180,

        /// <summary>
        /// Droit de modifier le fond de caisse
        /// </summary>
        [Description("Du fond de caisse")]
        [Category("Module de vente\\Autorisation\\Autorisation de modification")]
        Modif_Fond_Caisse = 73,
        /// <summary>
        /// Questions - Droit de modifier le fond de caisse
        /// </summary>
        [Description("Ne demander aucun mot de passe pour modifier le fond de caisse")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_Fond_Caisse = 74,
        /// <summary>
        /// Droit de modifier la date de vente
        /// </summary>
        [Description("De la date de vente")]
        [Category("Module de vente\\Autorisation\\Autorisation de modification")]
        Modif_Date_Vente = 75,
        /// <summary>
        /// Questions - Droit de modifier la date de vente
        /// </summary>
        [Description("Ne demander aucun mot de passe pour modifier la date de vente")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_Date_Vente = 76,
        /// <summary>
        /// Droit de ménager le tiroir
        /// </summary>
        [Category("Module de vente\\Autorisation")]
        [Description("Ouverture du tiroir")]
        Modif_Ouverture_Tiroir = 77,
        /// <summary>
        /// Questions - Droit de ménager le tiroir
        /// </summary>
        [Description("Ne demander aucun mot de passe pour l\'ouverture du tiroir")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_Ouverture_Tiroir = 78,
        /// <summary>
        /// Droit de lecture sur le CA des journées antérieures
        /// </summary>
        [Category("Module de vente\\Autorisation")]
        [Description("Voir le C.A. des journées de vente")]
        Read_CA_Vente = 79,
        /// <summary>
        /// Droit de modifier l'ordre des chèques
        /// </summary>
        [Category("Module de vente\\Autorisation\\Autorisation de modification")]
        [Description("L\'ordre des chèques")]
        Modif_OrdreCheque = 80,
        /// <summary>
        /// Question - Droit de modifier l'ordre des chèques
        /// </summary>
        [Category("Module de vente\\Demande de confirmation")]
        [Description("Ne demander aucun mot de passe pour modifier l\'ordre des chèques")]
        Question_OrdreCheque = 81,
        /// <summary>
        /// Droit de faire une remise en banque
        /// </summary>
        [Description("Remise en banque")]
        [Category("Module de vente\\Autorisation\\Autorisation de modification")]
        Modif_RemiseBanque = 83,
        /// <summary>
        /// Question - Droit de faire une remise en banque
        /// </summary>
        [Description("Ne demander aucun mot de passe pour effectuer la remise en banque")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_RemiseBanque = 84,

        /// <summary>
        /// Droit de sortir le brouillard de caisse
        /// </summary>
        [Description("Edition du brouillard de caisse")]
        [Category("Module de vente\\Brouillard de caisse")]
        BrouillardCaisse = 85,
        /// <summary>
        /// Droit de sortir le détail vendeur du brouillard
        /// </summary>
        [Category("Module de vente\\Brouillard de caisse")]
        [Description("Edition du détail vendeur")]
        BrouillardVendeur = 86,
        /// <summary>
        /// Droit de sortir le doc comptable du brouillard
        /// </summary>
        [Category("Module de vente\\Brouillard de caisse")]
        [Description("Edition du document comptable")]
        BrouillardDocComptable = 87,

        /// <summary>
        /// Droit de modification des bons
        /// </summary>
        [Category("Module de vente")]
        [Description("Saisie des bons")]
        Bons_Write = 88,
        /// <summary>
        /// Droit de lecture des bons
        /// </summary>
        [Category("Module de vente")]
        [Description("Consultation des bons")]
        Bons_Read = 89,
        /// <summary>
        /// Droit de saisie de bons périmés
        /// </summary>
        [Category("Module de vente\\Autorisation")]
        [Description("Autoriser la saisie de bons périmés")]
        Autorisation_BonPerime = 91,
        /// <summary>
        /// Question - Droit de saisie de bons périmés
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie de bons périmés")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_BonPerime = 92,
        /// <summary>
        /// Droit de saisie des retours d'avoirs sans bons
        /// </summary>
        [Description("Autoriser la saisie des retours d\'avoirs sans bon")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_RA = 93,
        /// <summary>
        /// Question - des retours d'avoirs sans bons
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des retours d\'avoirs sans bon")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RA = 94,
        /// <summary>
        /// Droit de saisie des retours des bons cadeaux
        /// </summary>
        [Description("Autoriser la saisie des retours de bons cadeaux sans bon")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_RB = 95,
        /// <summary>
        /// Question - Droit de saisie des retours de bon cadeaux
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des retours de bons cadeaux sans bon")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RB = 96,
        /// <summary>
        /// Droit de saisie des retours d'arrhes
        /// </summary>
        [Description("Autoriser la saisie des retours d\'arrhes sans bon")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_RR = 97,
        /// <summary>
        /// Question - Droit de saisie des retours d'arrhes
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des retours d\'arrhes sans bon")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RR = 98,
        /// <summary>
        /// Droit de saisie des retours d'acomptes
        /// </summary>
        [Description("Autoriser la saisie des retours d\'acomptes sans bon")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_RP = 99,
        /// <summary>
        /// Question - Droit de saisie des retours d'acomptes
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des retours d\'acomptes sans bon")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RP = 100,
        /// <summary>
        /// Droit de saisie des remises
        /// </summary>
        [Description("Autoriser la saisie d\'une remise")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_RE = 101,
        /// <summary>
        /// Question - Droit de saisie des remises
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie d\'une remise")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RE = 102,
        /// <summary>
        /// Droit de saisie des articles soldés
        /// </summary>
        [Description("Autoriser la saisie d\'un article soldé")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_S = 103,
        /// <summary>
        /// Question - Droit de saisie des articles soldés
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie d\'un article soldé")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_S = 104,
        /// <summary>
        /// Droit de modification du prix de vente sur l'article
        /// </summary>
        [Category("Module de vente\\Autorisation\\Autorisation de modification")]
        [Description("Prix de vente unitaire (Contrôle fin de débit)")]
        Autorisation_PU = 105,
        /// <summary>
        /// Question - Droit de modification du prix de vente sur l'article
        /// </summary>
        [Description("Ne demander aucun mot de passe pour modifier le prix de vente unitaire (Contrôle fin de débit)")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_PU = 106,
        /// <summary>
        /// Droit de saisie des frais de caisse
        /// </summary>
        [Description("Autoriser la saisie des frais de caisse")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_FC = 107,
        /// <summary>
        /// Question - Droit de saisie des frais de caisse
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des frais de caisse")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_FC = 108,
        /// <summary>
        /// Droit de saisie des émissions d'avoirs
        /// </summary>
        [Description("Autoriser la saisie des émissions d\'avoirs")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_EA = 109,
        /// <summary>
        /// Question - Droit de saisie des émissions d'avoirs
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des émissions d\'avoirs")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_EA = 110,
        /// <summary>
        /// Droit de saisie des émissions de crédits
        /// </summary>
        [Description("Autoriser la saisie des émissions de crédits")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_EC = 111,
        /// <summary>
        /// Question - Droit de saisie des émissions de crédits
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des émissions de crédits")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_EC = 112,
        /// <summary>
        /// Droit de saisie des retours de crédits
        /// </summary>
        [Description("Autoriser la saisie des retours de crédits")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_RC = 113,
        /// <summary>
        /// Question - Droit de saisie des retours de crédits
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des retours de crédits")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RC = 114,
        /// <summary>
        /// Droit de saisie des espèces
        /// </summary>
        [Description("Autoriser la saisie des espèces")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_ES = 115,
        /// <summary>
        /// Question - Droit de saisie des espèces
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des espèces")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_ES = 116,
        /// <summary>
        /// Droit de saisie des cartes de crédits
        /// </summary>
        [Description("Autoriser la saisie des cartes de crédit")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_CC = 117,
        /// <summary>
        /// Question - Droit de saisie des cartes de crédits
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des cartes de crédit")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_CC = 118,
        /// <summary>
        /// Droit de saisie des détaxes
        /// </summary>
        [Description("Autoriser la saisie des détaxes")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_DE = 119,
        /// <summary>
        /// Question - Droit de saisie des détaxes
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des détaxes")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_DE = 120,
        /// <summary>
        /// Droit de saisie des retours de détaxes
        /// </summary>
        [Description("Autoriser la saisie des retours détaxes")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_RD = 121,
        /// <summary>
        /// Question - Droit de saisie des retours de détaxes
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des retours détaxes")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RD = 122,
        /// <summary>
        /// Droit de saisie des chèques
        /// </summary>
        [Description("Autoriser la saisie des chèques")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_CH = 123,
        /// <summary>
        /// Question - Droit de saisie des chèques
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des chèques")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_CH = 124,
        /// <summary>
        /// Droit de saisie des chèques differés
        /// </summary>
        [Description("Autoriser la saisie des chèques différés")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_CD = 127,
        /// <summary>
        /// Question - Qté droit de saisie des chèques différés
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des chèques différés")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_CD = 128,
        /// <summary>
        /// Droit de saisie des règlements généraux
        /// </summary>
        [Description("Autoriser la saisie des règlements généraux")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_RG = 129,
        /// <summary>
        /// Question - Droit de saisie des règlements généraux
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des règlements généraux")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RG = 130,
        /// <summary>
        /// Droit de saisie des annulations de transaction
        /// </summary>
        [Description("Autoriser la saisie de l\'annulation de transaction")]
        [Category("Module de vente\\Autorisation\\Commandes")]
        Autorisation_AT = 131,
        /// <summary>
        /// Question - Droit de saisie des annulations de transaction
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie de l\'annulation de transaction")]
        [Category("Module de vente\\Demande de confirmation\\Commandes")]
        Question_AT = 132,
        /// <summary>
        /// Droit de saisie des débits en attente
        /// </summary>
        [Category("Module de vente\\Autorisation\\Commandes")]
        [Description("Autoriser la saisie d\'un débit en attente")]
        Autorisation_DA = 133,
        /// <summary>
        /// Question - Droit de saisie des débits en attente
        /// </summary>
        [Category("Module de vente\\Demande de confirmation\\Commandes")]
        [Description("Ne demander aucun mot de passe pour autoriser la saisie d\'un débit en attente")]
        Question_DA = 134,
        /// <summary>
        /// Droit de saisie de la double monnaie en espèces
        /// </summary>
        [Description("Autoriser la saisie de la seconde monnaie en espèces")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_EE = 135,
        /// <summary>
        /// Question - Droit de saisie de la double monnaie en espèces
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie de la seconde monnaie en espèces")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_EE = 136,
        /// <summary>
        /// Droit de saisie de la double monnaie en carte de crédits
        /// </summary>
        [Description("Autoriser la saisie de la seconde monnaie en carte de crédit")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_CE = 137,
        /// <summary>
        /// Question - Droit de saisie de la double monnaie en carte de crédits
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie de la seconde monnaie en carte de crédit")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_CE = 138,
        /// <summary>
        /// Droit de saisie de la double monnaie en chèque
        /// </summary>
        [Description("Autoriser la saisie de la seconde monnaie en chèque")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_HE = 139,
        /// <summary>
        /// Question - Droit de saisie de la double monnaie en chèque
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie de la seconde monnaie en chèque")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_HE = 140,
        /// <summary>
        /// Droit de saisie de la double monnaie en chèque differés
        /// </summary>
        [Description("Autoriser la saisie de la seconde monnaie en chèque différé")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_UE = 141,
        /// <summary>
        /// Question - Droit de saisie de la double monnaie en chèque differés
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie de la seconde monnaie en chèque différé")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_UE = 142,
        /// <summary>
        /// Droit de saisie des émissions d'arrhes
        /// </summary>
        [Description("Autoriser la saisie des émissions d\'arrhes")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_ER = 143,
        /// <summary>
        /// Question - Droit de saisie des émissions d'arrhes
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des émissions d\'arrhes")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_ER = 144,
        /// <summary>
        /// Droit de saisie des émissions d'acomptes
        /// </summary>
        [Description("Autoriser la saisie des émissions d\'acomptes")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_EP = 145,
        /// <summary>
        /// Question - Droit de saisie des émissions d'acomptes
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des émissions d\'acomptes")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_EP = 146,
        /// <summary>
        /// Droit de saisie des émissions de bons cadeaux
        /// </summary>
        [Description("Autoriser la saisie des émissions des bons d''achats")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_EB = 147,
        /// <summary>
        /// Question - Droit de saisie des émissions de bons cadeaux
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des émissions des bons d''achats")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_EB = 148,
        /// <summary>
        /// Droit de saisie des émissions des chèques argents
        /// </summary>
        [Category("Module de vente\\Autorisation\\Règlements")]
        [Description("Autoriser la saisie des émissions des chèques cadeaux")]
        Autorisation_EH = 149,
        /// <summary>
        /// Question - Droit de saisie des émissions des chèques argents
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des émissions des chèques cadeaux")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_EH = 150,
        /// <summary>
        /// Droit de saisie des émissions de devises
        /// </summary>
        [Description("Autoriser la saisie d\'une devise")]
        [Category("Module de vente\\Autorisation\\Règlements")]
        Autorisation_DS = 151,
        /// <summary>
        /// Question - Droit de saisie des émissions de devises
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie d\'une devise")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_DS = 152,
        /// <summary>
        /// Droit de saisie des retours des chèques argents
        /// </summary>
        [Category("Module de vente\\Autorisation\\Règlements")]
        [Description("Autoriser la saisie des retours des chèques cadeaux")]
        Autorisation_RH = 153,
        /// <summary>
        /// Question - Droit de saisie des retours des chèques argents
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la saisie des retours des chèques cadeaux")]
        [Category("Module de vente\\Demande de confirmation\\Règlements")]
        Question_RH = 154,
        /// <summary>
        /// Droit de saisie sur les soldes clients
        /// </summary>
        [Description("Saisie des soldes")]
        [Category("Module de vente")]
        Solde_Write = 155,
        /// <summary>
        /// Droit de lecture sur les soldes clients
        /// </summary>
        [Description("Consultation des soldes")]
        [Category("Module de vente")]
        Solde_Read = 156,
        /// <summary>
        /// Droit de modification du prix de vente sur une modification de demande en vente.
        /// </summary>
        [Description("Autoriser la modification du prix de vente unitaire (Contrôle saisie de ligne)")]
        [Category("Module de vente\\Autorisation")]
        Autorisation_ModifPVU = 242,
        /// <summary>
        /// Droit à la non demande de modification du prix de vente sur une modification de demande en vente.
        /// </summary>
        [Description("Ne demander aucun mot de passe pour autoriser la modification du prix de vente unitaire (Contrôle saisie de ligne)")]
        [Category("Module de vente\\Demande de confirmation")]
        Question_ModifPVU = 243,

        /// <summary>
        /// droit de designer l'étiquettage
        /// </summary>
        [Description("Création de nouveaux formats d\'étiquettes")]
        [Category("Paramétrage de la base")]
        Designer_Etiquettes = 69,
        /// <summary>
        /// droit de designer le clavier tactil
        /// </summary>
        [Category("Paramétrage de la base")]
        [Description("Création de nouveaux claviers tactiles")]
        Designer_ClavierTactil = 90,

        /// <summary>
        /// Droit de lecture des inventaires
        /// </summary>
        [Category("Inventaires")]
        [Description("Consultation des données d\'inventaire")]
        Inventaire_read = 166,
        /// <summary>
        /// Droit de saisie des inventaires
        /// </summary>
        [Description("Création et modification d\'inventaire")]
        [Category("Inventaires")]
        Inventaire_write = 167,
        /// <summary>
        /// Droit de saisir dans un inventaire valider
        /// </summary>
        [Description("Pouvoir saisir dans un inventaire existant et préparé")]
        [Category("Inventaires")]
        Inventaire_saisie = 169,
        /// <summary>
        /// Droit de lecture sur les données de mailing
        /// </summary>
        [Description("Consultation des données de Mailing")]
        [Category("Fichier client")]
        Mailing_read = 185,
        /// <summary>
        /// Droit de saisie sur les données de mailing
        /// </summary>
        [Description("Création et modification de Mailing")]
        [Category("Fichier client")]
        Mailing_write = 186,

        /// <summary>
        /// Droit d'utilisation de PolarisSync
        /// </summary>
        [Description("Utilisation de PolarisSync")]
        [Category("Utilitaires")]
        PolarisSync_Use = 220,

        /// <summary>
        /// Droit d'utilisation de l'exportation automatique de données
        /// </summary>
        [Description("Exportation automatique de données")]
        [PluginName("DataExport")]
        [Category("Exportation")]
        DataExport = 239,

        /// <summary>
        /// Droit de lecture sur les Sites Internet
        /// </summary>
        [Description("Consultation des paramétrages de sites Internet")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SITemplate_read = 224,
        /// <summary>
        /// Droit de saisie sur les Sites Internet
        /// </summary>
        [Description("Modification des paramétrages de sites Internet")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SITemplate_write = 225,
        /// <summary>
        /// Droit de lecture sur les Articles Internet
        /// </summary>
        [Description("Consultation du catalogue Internet")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SICatalogue_read = 231,
        /// <summary>
        /// Droit de saisie sur les Articles Internet
        /// </summary>
        [Description("Edition du catalogue Internet")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SICatalogue_write = 232,
        /// <summary>
        /// Droit de purger les compteurs de visites des articles Internet
        /// </summary>
        [Description("Réinitialisation du compteur de visite")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SIResetCritmodVisit = 233,
        /// <summary>
        /// Droit de lecture des commandes clients
        /// </summary>
        [Description("Consulter la liste des commandes Internet")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SIListeCommandesClient = 234,
        /// <summary>
        /// Droit de lecture des colis
        /// </summary>
        [Description("Consulter la liste des colis Internet")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SIListeColisClient = 235,
        /// <summary>
        /// Droit de mise en préparation de commandes
        /// </summary>
        [Description("Prendre en charge une commande Internet")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SIPrepareCommandesClient = 236,
        /// <summary>
        /// Droit de spliter entre les préparateurs une commande
        /// </summary>
        [Description("Réaffecter les commandes Internet")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SIChangeCdeOwner = 240,
        /// <summary>
        /// Droit de prépartion des colis
        /// </summary>
        [Description("Préparation des colis")]
        [PluginName("iCatalog")]
        [Category("Sites Internet")]
        SIPreparationColis = 237,

        /// <summary>
        /// Droit d'utilisation du module Gestion commerciale
        /// </summary>
        [Description("Pouvoir utiliser le module de gestion commerciale")]
        [Category("Gestion commerciale")]
        [PluginName("HDeskHelp")]
        PluginAntares = 168,
        /// <summary>
        /// Droit de FS
        /// </summary>
        [Description("Travaux de fin de saison")]
        [Category("Administration")]
        Admin_TFS = 264,
        /// <summary>
        /// Droit de récolte des données d'historique
        /// </summary>
        [Description("Récolte des données d'historique")]
        [Category("Administration")]
        Admin_Historique = 276,
        /// <summary>
        /// Droit du calcul de remises arrières
        /// </summary>
        [Description("Calcul de remises arrières")]
        [Category("Mouvements")]
        Mouvement_Calculderemisesarrieres = 338,
        /// <summary>
        /// Droit de correction des négatifs
        /// </summary>
        [Description("Correction des négatifs")]
        [Category("Mouvements")]
        Mouvement_Correctiondesnegatifs = 339,
        /// <summary>
        /// Droit de saisie des bons de commandes
        /// </summary>
        [Description("Création et modification des commandes")]
        [Category("Mouvements")]
        Mouvement_Commande = 170,
        /// <summary>
        /// Droit de saisie des bons de réceptions
        /// </summary>
        [Description("Création et modification des réceptions")]
        [Category("Mouvements")]
        Mouvement_Reception = 171,
        /// <summary>
        /// Droit de saisie des transferts
        /// </summary>
        [Category("Mouvements")]
        [Description("Création et modification des transferts")]
        Mouvement_Tra = 172,
        /// <summary>
        /// Droit de création ou de modification de devis clients - en gros
        /// </summary>
        [Description("Création et modification des devis clients en gros")]
        [Category("Mouvements")]
        Mouvement_Devis = 340,
        /// <summary>
        /// Droit de création ou de modification de commandes clients - en gros
        /// </summary>
        [Description("Création et modification des commandes clients en gros")]
        [Category("Mouvements")]
        Mouvement_CdeClient = 341,
        /// <summary>
        /// Droit de création ou de modification d'une facture de vente en gros
        /// </summary>
        [Description("Création et modification des ventes clients en gros")]
        [Category("Mouvements")]
        Mouvement_VenteEnGros = 342,
        /// <summary>
        /// Droit de création ou de modification d'une commande Internet
        /// </summary>
        [Description("Création et modification des commandes internet")]
        [Category("Mouvements")]
        Mouvement_CdeInter = 343,
        /// <summary>
        /// Droit de modifier uniquement les automates de Polaris Gestion - Modif de cde (Annulation...) - Changement de collection...
        /// </summary>
        [Description("Annulation, Changement de collection...  des commandes")]
        [Category("Mouvements\\Automates")]
        Mouvement_Modif_Cde = 173,
        /// <summary>
        /// Droit de modifier uniquement les automates de Polaris Gestion - Receptions - Changement de collection...
        /// </summary>
        [Description("Annulation, Changement de collection...  des réceptions")]
        [Category("Mouvements\\Automates")]
        Mouvement_Modif_Rec = 174,
        /// <summary>
        /// Droit de modifier uniquement les automates de Polaris Gestion - Transfert (Modif systématique, Orthographes...)
        /// </summary>
        [Description("Annulation, Changement de collection, magasin ...  ")]
        [Category("Mouvements\\Automates")]
        Mouvement_Modif_Tra = 175,
        /// <summary>
        /// Droit de modifier uniquement les commandes de réassort de Polaris Gestion
        /// </summary>
        [Description("Création ou modification des commandes de réassort (RCD)")]
        [Category("Mouvements\\Mouvement de commandes")]
        Mouvement_Modif_Cde_RCD = 290,
        /// <summary>
        /// Droit de modifier uniquement les commandes de saison de Polaris Gestion
        /// </summary>
        [Description("Création ou modification des commandes de saison (SCD)")]
        [Category("Mouvements\\Mouvement de commandes")]
        Mouvement_Modif_Cde_SCD = 291,
        /// <summary>
        /// Droit de modifier uniquement les transfert de Polaris Gestion - Transfert direct - Rétrocession
        /// </summary>
        [Description("Création ou modification des transferts directs et rétrocessions par transfert (ETR, VTR, RTR, ATR)")]
        [Category("Mouvements\\Mouvement de transfert")]
        Mouvement_Modif_Tra_TD = 293,
        /// <summary>
        /// Droit de modifier uniquement les transfert de Polaris Gestion - Transfert en deux temps - Préparation
        /// </summary>
        [Description("Création ou modification des préparations de transfert (PTR, VPT)")]
        [Category("Mouvements\\Mouvement de transfert")]
        Mouvement_Modif_Tra_DT = 294,
        /// <summary>
        /// Droit de modifier uniquement les transfert de Polaris Gestion - Transfert type commande interne
        /// </summary>
        [Description("Création ou modification des commandes internes (CTR, VCT)")]
        [Category("Mouvements\\Mouvement de transfert")]
        Mouvement_Modif_Tra_CI = 295,
        /// <summary>
        /// Droit de modifier uniquement les mouvements de Polaris Gestion - Mvt de l'onglet Mouvement de stock
        /// </summary>
        [Description("Création ou modification des réceptions sur commandes (LC)")]
        [Category("Mouvements\\Mouvement de stock")]
        Mouvement_Modif_Mvt_LC = 296,
        /// <summary>
        /// Droit de modifier uniquement les mouvements de Polaris Gestion - Mvt de l'onglet Mouvement de stock
        /// </summary>
        [Description("Création ou modification des réceptions directs (LD)")]
        [Category("Mouvements\\Mouvement de stock")]
        Mouvement_Modif_Mvt_LD = 297,
        /// <summary>
        /// Droit de modifier uniquement les mouvements de Polaris Gestion - Mvt de l'onglet Mouvement de stock
        /// </summary>
        [Description("Création ou modification des ajustements sur erreurs (AE)")]
        [Category("Mouvements\\Mouvement de stock")]
        Mouvement_Modif_Mvt_AE = 298,
        /// <summary>
        /// Droit de modifier uniquement les mouvements de Polaris Gestion - Mvt de l'onglet Mouvement de stock
        /// </summary>
        [Description("Création ou modification des changements de prix (CP)")]
        [Category("Mouvements\\Mouvement de stock")]
        Mouvement_Modif_Mvt_CP = 299,
        /// <summary>
        /// Droit de modifier uniquement les mouvements de Polaris Gestion - Mvt de l'onglet Mouvement de stock
        /// </summary>
        [Description("Création ou modification des créations de tarifications (CT)")]
        [Category("Mouvements\\Mouvement de stock")]
        Mouvement_Modif_Mvt_CT = 300,
        /// <summary>
        /// Droit de modifier uniquement les mouvements de Polaris Gestion - Mvt de l'onglet Mouvement de stock
        /// </summary>
        [Description("Création ou modification des demandes d'étiquettes (ET)")]
        [Category("Mouvements\\Mouvement de stock")]
        Mouvement_Modif_Mvt_ET = 301,
        /// <summary>
        /// Droit de modifier uniquement les mouvements de Polaris Gestion - Mvt de l'onglet Mouvement de stock
        /// </summary>
        [Description("Création ou modification des retours fournisseurs (RF)")]
        [Category("Mouvements\\Mouvement de stock")]
        Mouvement_Modif_Mvt_RF = 302,
        /// <summary>
        /// Droit de modifier uniquement les mouvements de Polaris Gestion - Mvt de l'onglet Mouvement de stock
        /// </summary>
        [Description("Création ou modification des reprises de stocks (RS)")]
        [Category("Mouvements\\Mouvement de stock")]
        Mouvement_Modif_Mvt_RS = 303,

        /// <summary>
        /// Droit de lecture des plans d'achats
        /// </summary>
        [Category("Mouvements")]
        [Description("Consultation des données du plan d\'achats")]
        PLanAchat_read = 214,
        /// <summary>
        /// Droit de saisie dans les plans d'achats
        /// </summary>
        [Category("Mouvements")]
        [Description("Saisie des montants du plan d\'achat")]
        PLanAchat_write = 215,
        /// <summary>
        /// Droit de mise à jour d'un plan d'achats
        /// </summary>
        [Description("Création et modification d\'un plan d\'achats")]
        [Category("Mouvements")]
        PLanAchat_Create = 218,
        /// <summary>
        /// Droit d'envoyer les defectueux dirrectement en retour fournisseur
        /// </summary>
        [Category("Mouvements")]
        [Description("Retour fournisseur automatique des défectueux")]
        Mouvement_RetourDefectueux = 283,
        /// <summary>
        /// Droit d'effectuer des transferts depuis un autre magasin
        /// </summary>
        [Description("Pouvoir créer des transferts avec comme émetteur un autre magasin")]
        [Category("Mouvements")]
        Mouvement_TraOtherEmet = 333,
        /// <summary>
        /// Droit de modifier le prix d'achat en réception sur commande
        /// </summary>
        [Description("Pouvoir modifier le prix d'achat en réception sur commande")]
        [Category("Mouvements")]
        Mouvement_RepCde_Modif_PCF = 336,
        /// <summary>
        /// Droit de modifier le prix de vente en réception sur commande
        /// </summary>
        [Description("Pouvoir modifier le prix de vente en réception sur commande")]
        [Category("Mouvements")]
        Mouvement_RepCde_Modif_PV = 337,
        /// <summary>
        /// Droit de modifier les stocks d'alerte
        /// </summary>
        [Category("Mouvements")]
        [Description("Création et modification des stocks d\'alerte")]
        StockIdeal = 241,
        /// <summary>
        /// Droit de modifier les plans de gueltes
        /// </summary>
        [Description("Création et modification des plans de gueltes")]
        [Category("Mouvements")]
        Gueltes = 255,
        /// <summary>
        /// Droit de modifier les échéanciers
        /// </summary>
        [Category("Mouvements")]
        [Description("Création et modification des échéanciers fournisseurs")]
        Echeanciers = 280,
        /// <summary>
        /// Droit de modification des PAMP
        /// </summary>
        [Category("Mouvements")]
        [Description("Autorisation de modification des prix d\'achat moyens pondérés")]
        PAMP_Modification = 259,
        /// <summary>
        /// Droit de modifier les prix de revient
        /// </summary>
        [Description("Autorisation de modification des prix de revient")]
        [Category("Mouvements")]
        PR_Modification = 260,

        /// <summary>
        /// Droit de modification des prix d'achat en saisie par code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Autorisation de modification du prix d\'achat en saisie par code barre")]
        PA_Modification = 323,
        /// <summary>
        /// Droit de modification des prix de vente en saisie par code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Autorisation de modification du prix de vente en saisie par code barre")]
        PV_Modification = 324,

        /// <summary>
        /// Question - Droit de modification des prix d'achat en saisie par code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres\\Question")]
        [Description("Ne pas demander un mot de passe lors de la modification du prix d\'achat en saisie par code barre")]
        Question_PA_Modification = 325,
        /// <summary>
        /// Question - Droit de modification des prix de vente en saisie par code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres\\Question")]
        [Description("Ne pas demander un mot de passe lors de la modification du prix de vente en saisie par code barre")]
        Question_PV_Modification = 326,

        /// <summary>
        /// Droit de modification des prix d'un modèle
        /// </summary>
        [Description("Autorisation de modification des prix d\'un modèle")]
        [Category("Mouvements")]
        PrixModele_Modification = 265,

        /// <summary>
        /// Droit de gerer les préparations d'impressions
        /// </summary>
        [Category("Etiquettes et bons")]
        [Description("Autorisation de gestion des préparations d\'impressions")]
        PrepaImpression_Gestion = 308,
        /// <summary>
        /// Droit de lancer/sortir les impressions d'une prépa impression
        /// </summary>
        [Category("Etiquettes et bons")]
        [Description("Autorisation d\'impression des préparations d\'impressions")]
        PrepaImpression_Impression = 309,

        /// <summary>
        /// Droit d'accéder au jorunal de l'application
        /// </summary>
        [Description("Accès au journal de l'application")]
        [Category("Administration")]
        LogApplicatif_Read = 70,
        /// <summary>
        /// Droit d'effacer le journal de l'application
        /// </summary>
        [Description("Pouvoir effacer le journal de l'application")]
        [Category("Administration")]
        LogApplicatif_Delete = 181,

        /// <summary>
        /// Droit de modification sur les photos
        /// </summary>
        [Description("Modification des photos")]
        Photo_Write = 71,
        /// <summary>
        /// Droit de lecture sur les photos
        /// </summary>
        [Description("Consultation des photos")]
        Photo_Read = 72,

        /// <summary>
        /// Droit d'accéder à la saisie d'inventaire en code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Saisie de l\'inventaire")]
        SaisieParCodeBarre_Inventaire = 200,
        /// <summary>
        /// Droit d'accéder à la saisie de réception en code barre
        /// </summary>
        [Description("Saisie des réceptions")]
        [Category("Mouvements\\Saisie par codes barres")]
        SaisieParCodeBarre_Reception = 201,
        /// <summary>
        /// Droit d'accéder à la saisie de transfert en code barre
        /// </summary>
        [Description("Saisie des transferts")]
        [Category("Mouvements\\Saisie par codes barres")]
        SaisieParCodeBarre_Transfert = 202,
        /// <summary>
        /// Droit d'accéder à la saisie de retour fournisseur en code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Saisie des retours fournisseurs")]
        SaisieParCodeBarre_RetourFournisseur = 203,
        /// <summary>
        /// Droit d'accéder à la saisie des changements de prix en code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Saisie des changements de prix")]
        SaisieParCodeBarre_ChangementPrix = 204,
        /// <summary>
        /// Droit d'accéder à la mise à jour des inventaires
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Pouvoir mettre à jour les inventaires")]
        SaisieParCodeBarre_MiseAJourInv = 226,
        /// <summary>
        /// Droit d'accéder à la mise à jour des transferts
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Pouvoir mettre à jour les transferts")]
        SaisieParCodeBarre_MiseAJourTra = 227,
        /// <summary>
        /// Droit d'accéder à la mise à jour des changements de prix
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Pouvoir mettre à jour les changements de prix")]
        SaisieParCodeBarre_MiseAJourChgPrix = 228,
        /// <summary>
        /// Droit d'accéder à la mise à jour des retours fournisseur
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Pouvoir mettre à jour les retours fournisseur")]
        SaisieParCodeBarre_MiseAJourRet = 229,
        /// <summary>
        /// Droit d'accéder à la mise à jour des réceptions
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres")]
        [Description("Pouvoir mettre à jour les réceptions")]
        SaisieParCodeBarre_MiseAJourRec = 230,
        /// <summary>
        /// Droit d'accéder à la saisie de transferts directs en code barre
        /// </summary>
        [Description("Création ou modification de transfert direct")]
        [Category("Mouvements\\Saisie par codes barres\\Transferts")]
        SaisieParCodeBarre_TraTD = 327,
        /// <summary>
        /// Droit d'accéder à la saisie des préparations de transferts en code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres\\Transferts")]
        [Description("Création ou modification préparation de transfert")]
        SaisieParCodeBarre_TraDT = 328,
        /// <summary>
        /// Droit d'accéder à la saisie des commande internes en code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres\\Transferts")]
        [Description("Création ou modification de commande interne")]
        SaisieParCodeBarre_TraCI = 329,
        /// <summary>
        /// Droit d'accéder à la saisie du module transfert (comparaison) en code barre
        /// </summary>
        [Description("Création ou modification de comparaison (obsolète)")]
        [Category("Mouvements\\Saisie par codes barres\\Transferts")]
        SaisieParCodeBarre_TraC0 = 330,
        /// <summary>
        /// Droit d'accéder à la saisie du module transfert (préparateur) en code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres\\Transferts")]
        [Description("Création ou modification de vérification et mise à jour de transfert")]
        SaisieParCodeBarre_TraVV = 331,
        /// <summary>
        /// Droit d'accéder à la saisie du module transfert (preneur de demande) en code barre
        /// </summary>
        [Category("Mouvements\\Saisie par codes barres\\Transferts")]
        [Description("Création ou modification de validation de demande de transfert (obsolète)")]
        SaisieParCodeBarre_TraVD = 332,

        /// <summary>
        /// Droit d'accès aux utilitaires de base
        /// </summary>
        [Description("Utilitaire de base")]
        Utilitaire_Read = 207,

        /// <summary>
        /// Droits d'import des référenciers
        /// </summary>
        [Category("Consultation des données")]
        [Description("Importation d\'un référencier")]
        Ref_Importation = 221,

        /// <summary>
        /// Droits de paramétrage des référenciers
        /// </summary>
        [Category("Consultation des données")]
        [Description("Parametrage des référenciers")]
        Ref_Write = 222,

        /// <summary>
        /// Droit de lecture sur les réferenciers
        /// </summary>
        [Description("Consultation des référenciers")]
        [Category("Consultation des données")]
        Ref_Read = 223,
    }
}
