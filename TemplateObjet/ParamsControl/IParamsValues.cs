/*
 * Declares a parameter source with several parts. It exposes read-only theme, Comportement, graph
 * and LocalComportement groups, along with the profile culture, licence, user name, validity date
 * and XML filter. It has a settable Drafting flag and typed getters for colour, string, font,
 * integers, decimal, bool and date, each keyed by a parameter name. It also offers a generic
 * SetValue and a Sauvegarde method that takes an IContexteMetier.
 */
using System;
using IOLicence;

namespace TemplateObjet.ParamsControl
{
    public interface IParamsValues
    {
        PreParamsTheme Theme { get; }
        PreParamsComportement Comportement { get; }
        PreParamsGraphs Graphs { get; }
        string No_Profil { get; }
        string No_Magasin { get; }
        System.Globalization.CultureInfo ProfilCulture { get; }
        global::IOLicence.IOLicence Licence { get; }
        Boolean Drafting { get; set; }
        String Username { get; }
        DateTime ValidityDate { get; }
        String XmlFilter { get; }

        Object GetValue(String Params_Key);
        System.Drawing.Color GetColor(String Params_Key);
        String GetString(String Params_Key);
        System.Drawing.Font GetFont(String Params_Key);
        Int32 GetInt32(String Params_Key);
        Int64 GetInt64(String Params_Key);
        Decimal GetDecimal(String Params_Key);
        Boolean GetBool(String Params_Key);
        DateTime GetDateTime(String Params_Key);

        void SetValue(String Params_Key, Object Params_Value);

        void Sauvegarde(IContexteMetier IContexteMetier);

        LocalComportement LocalComportement { get; }

    }
}
