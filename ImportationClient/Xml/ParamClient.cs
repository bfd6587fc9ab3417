/*
 * Holds the import settings deserialised from the XML file: zero-based column indexes for each
 * client field, plus the separator, encoding and flags that control how rows are parsed and sent.
 * A setting left out of the XML keeps its initial value, which for the indexes is 0, the first
 * column.
 */
using System.Text;
using piu_Referencier.Common;

namespace ImportationClient.Xml
{
    public class ParamClient
    {
        /// <summary>
        /// Used both as the column holding the row marker compared with CodeLigneClient and, added
        /// to LigneEntete, in the count of leading lines that Load skips.
        /// </summary>
        public int LigneClient = 0;
        public int LigneEntete = 0;

        public int Ident;
        public int Nom;
        public int Prenom;
        public int Adresse1;
        public int Adresse2;
        public int Adresse3;
        public int CodePostal;
        public int Ville;
        public int Pays;
        public int Tel1;
        public int Tel2;
        public int Tel3;
        public int Fax;
        public int Mail;
        public int Sexe;
        public int Jour1;
        public int Jour2;
        public int Jour3;
        public int Mois1;
        public int Mois2;
        public int Mois3;
        public int Annee1;
        public int Annee2;
        public int Annee3;
        public int DateCreation;
        public int Critere1;
        public int Critere2;
        public int Critere3;
        public int Memo;
        public int Magasin;
        public int TypeCarte;
        public int DateValidite;
        public int NArticle;
        public int Vente;
        public int NPassage;
        public int MontantCadeaux;
        public int NPoint;
        public int TVente;
        public int TArticle;
        public int TPassage;
        public int PRem;
        public int Ean;
        public int MotDePasse;
        public bool CalCulKeyEAN=false;
        /// <summary>
        /// When set, MAIL_OLD replaces MAIL in the update field list.
        /// </summary>
        public bool UpdateMailDisable;

        public TSeparateur Separateur=TSeparateur.tsPointVirgule;
        public TEncoding Encoding = TEncoding.teUtf8;
        public string CodeLigneClient = "";
        /// <summary>
        /// True by default, so unless it is turned off, each row also produces an existence check
        /// and an update instruction.
        /// </summary>
        public bool UpdateClient = true;
        public bool DateInternational = true;
    }
}
