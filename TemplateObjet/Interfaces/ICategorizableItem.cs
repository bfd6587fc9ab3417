using System;
using IOLicence;

namespace TemplateObjet.Interfaces
{
    /// <summary>
    /// Définit un élément pouvant être affecté à une catégorie.
    /// </summary>
    public interface ICategorizableItem
    {

        /// <summary>
        /// Identifier of the element.
        /// </summary>
        String Id { get; }
        /// <summary>
        /// Le nom de l'élément qui peut être affecté à une catégorie
        /// </summary>
        String Titre { get; set; }

        /// <summary>
        /// L'image devant être utilisée pour la représentation
        /// </summary>
        String Image { get; }

        /// <summary>
        /// Chemin XPath de la catégorie associée.
        /// </summary>
        string CategoryPath { get; set; }

        /// <summary>
        /// Tells whether the element may be edited.
        /// </summary>
        Boolean IsEditable { get; }

        /// <summary>
        /// Indique si l'élément est activé pour les droits spécifiés.
        /// </summary>
        Boolean IsEnabled(DefinitionsRights Rights);
    }
}
