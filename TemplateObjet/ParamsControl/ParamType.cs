using System;

namespace TemplateObjet.ParamsControl
{
    /// <summary>
    /// Kind of a parameter, which selects its editor; values are numbered by position, so inserting
    /// a member renumbers all those after it.
    /// </summary>
    public enum ParamType
    {
        /// <summary>
        /// Bool (case à cocher)
        /// </summary>
        Bool,

        /// <summary>
        /// Texte
        /// </summary>
        Text,

        /// <summary>
        /// Mot de passe
        /// </summary>
        Password,

        /// <summary>
        /// Valeur entière
        /// </summary>
        Integer,

        /// <summary>
        /// Valeur décimal
        /// </summary>
        Decimal,

        /// <summary>
        /// Date
        /// </summary>
        Date,

        /// <summary>
        /// Heure
        /// </summary>
        Time,

        /// <summary>
        /// Couleur
        /// </summary>
        Color,

        /// <summary>
        /// Police
        /// </summary>
        Font,

        /// <summary>
        /// Enum
        /// </summary>
        Enum,

        /// <summary>
        /// Choix de pays
        /// </summary>
        Pays,

        /// <summary>
        /// Choix de magasin
        /// </summary>
        Magasin,

        /// <summary>
        /// Choix de monnaie
        /// </summary>
        Monnaie,

        /// <summary>
        /// Choix de tarification
        /// </summary>
        TarificationObselect,

        /// <summary>
        /// Ne devrait pas être utilisé en externe.
        /// </summary>
        Collection,

        /// <summary>
        /// Choix de société
        /// </summary>
        Societe,

        /// <summary>
        /// Choix de dépôt
        /// </summary>
        Depot,

        /// <summary>
        /// Choix de répertoire
        /// </summary>
        Repertoire,

        /// <summary>
        /// Sélection de jour.
        /// </summary>
        SelectJour,

        /// <summary>
        /// Choix du mode d'arrondi
        /// </summary>
        Arrondi,

        /// <summary>
        /// Memo
        /// </summary>
        Memo,

        /// <summary>
        /// Caissier.
        /// </summary>
        Caissier,

        /// <summary>
        /// Liste multiple.
        /// </summary>
        MultiList,

        /// <summary>
        /// Taxe.
        /// </summary>
        Taxe,

        /// <summary>
        /// Type de carte.
        /// </summary>
        TypeCarte,

        /// <summary>
        /// Type de port.
        /// </summary>
        TypePort,

        /// <summary>
        /// Type de claviers.
        /// </summary>
        TypeClaviers,

        /// <summary>
        /// Type de claviers - valeurs gérées par le TouchDisplay.
        /// </summary>
        ClaviersTactile,

        /// <summary>
        /// Un point (Objet TPoint).
        /// </summary>
        Point,

        /// <summary>
        /// Paramètre complexe, suivant xml de description du type spécifié.
        /// </summary>
        AutoParametre,

        /// <summary>
        /// Liste ordonnée multiple.
        /// </summary>
        SortedMultiList,

        /// <summary>
        /// Etiquette pour les clients.
        /// </summary>
        EtiquetteClient,

        /// <summary>
        /// Plan d'achat
        /// </summary>
        PlanAchat,

        /// <summary>
        /// Afficheur déporté
        /// </summary>
        Afficheur,

        /// <summary>
        /// Site internet
        /// </summary>
        SiteInternet,

        /// <summary>
        /// Etiquette pour article.
        /// </summary>
        Etiquette,

        /// <summary>
        /// Grille de Taille
        /// </summary>
        GrilleTaille,
        /// <summary>
        /// Saison
        /// </summary>
        Saison,
        /// <summary>
        /// Port pour eltron
        /// </summary>
        TypePortEltron,

        /// <summary>
        /// Rapport lié à l'avanced reports
        /// </summary>
        CustomReport,

        /// <summary>
        /// Destinataires de mails
        /// </summary>
        Destinataires,

        /// <summary>
        /// Cash drawer port.
        /// </summary>
        TypePortTiroir

    }
}
