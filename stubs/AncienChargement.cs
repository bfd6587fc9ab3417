// Plain stand-ins for the outside libraries that only the older client loader of the import
// program uses (GestionBase, GestionBase.ClassWrite, Clients, InfosReaders, Parametre.CurrentUser):
// the program itself does not run that loader.
using System;
using System.Collections.Generic;
using RepGestionBase.Replication;
using RepGestionSQL;
using TemplateObjet;

namespace GestionBase
{
    public class DescriptionChamp
    {
        public int Taille = 255;
    }

    public class ChampsTable
    {
        public DescriptionChamp ReturnObject(string column) { return new DescriptionChamp(); }
    }

    public class InfoTable
    {
        public ChampsTable Champs { get; } = new ChampsTable();
    }

    public class Schema
    {
        public InfoTable ReturnObject(string table) { return new InfoTable(); }
    }
}

namespace GestionBase.ClassWrite
{
    public class TCode { public string Code; }

    public class TCodeCarte { public TCode Code = new TCode(); }

    public class TCarte
    {
        public string No_TypeCarte;
        public DateTime Date_Emit, Date_Validite;
        public int N_Article, N_Passage, N_Point, Total_Article, Total_Passage;
        public decimal Vente, Montant_Cadeaux, Total_Vente, P_Rem;
        public List<TCodeCarte> CodeCartes = new List<TCodeCarte> { new TCodeCarte() };
    }

    public class TMembre
    {
        public string Ident, Nom, Prenom, MotDePasse, Tel1, Tel2, Mail, Memo, No_SequencePhoto;
        public Clients.Sexe Sexe;
        public int JJ1, MM1, AA1, JJ2, MM2, AA2, JJ3, MM3, AA3, Crit1, Crit2, Crit3;
        public Clients.TypeMailingMembre TypeMailingMembre;
        public List<TCarte> Cartes = new List<TCarte> { new TCarte() };
    }

    public class TAdresses
    {
        public string Tel1, Fax, Adresse1, Adresse2, Adresse3, Code_Postal, Ville, No_Pays;
    }

    public class TFamilleClient
    {
        public List<TMembre> Membres = new List<TMembre> { new TMembre() };
        public TAdresses Adresses = new TAdresses();
        public string No_Magasin;
        public DateTime Date_Create;

        public static TFamilleClient CreateFamilleClient() { return new TFamilleClient(); }

        public static TFamilleClient CreateFamilleClientToMembre(string noMembre, SQLDirectReader reader) { return new TFamilleClient(); }

        public Instructions InstructionWrite() { return new Instructions(); }
    }
}

namespace Clients
{
    public enum Sexe { Null, F, M }

    public enum TypeMailingMembre { Null }

    public static class OptionClient
    {
        public static string CarteDefaut = "";
    }

    public static class ConditionCode
    {
        public static string RetourWhereClient(string alias) { return "1 = 1"; }
    }
}

namespace InfosReaders
{
    public class InfosMagasin
    {
        public string NoMagasin = "1";

        public static InfosMagasins CreateFromBase(ProgressTraitment traitment, ISqlPool pool, object reserved)
        {
            return new InfosMagasins { new InfosMagasin() };
        }
    }

    public class InfosMagasins : List<InfosMagasin>
    {
        public InfosMagasin GetByCodeMagasin(int code) { return Find(m => m.NoMagasin == code.ToString()) ?? throw new KeyNotFoundException(code.ToString()); }
    }
}

namespace Parametre
{
    public class CurrentUserParams
    {
        public TemplateObjet.ParamsControl.PreParamsComportement Comportement { get; } = new TemplateObjet.ParamsControl.PreParamsComportement();
    }

    public static class CurrentUser
    {
        public static CurrentUserParams Params { get; } = new CurrentUserParams();
    }
}
