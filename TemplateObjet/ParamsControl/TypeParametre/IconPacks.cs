using System.ComponentModel;

namespace TemplateObjet.ParamsControl.TypeParametre
{
    /// <summary>
    /// Liste permetant un decouplage entre les icones du dll resources et les appels dans le code.
    /// </summary>
    public enum IconPacks
    {
        /// <summary>
        ///     Theme par défaut
        /// </summary>
        [IconPackDll("IconPack")]
        [Description ("Thème par défaut")]
        Normal
    }
}
