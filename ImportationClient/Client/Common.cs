/*
 * Turns one delimited text line into the replication instructions that create, and optionally
 * update, a client record. The line is split into columns, and each configured column index in
 * ParamClient picks a value, which is usually trimmed of trailing spaces and stored under a fixed
 * field name in an insertion instruction. When ParamClient.UpdateClient is set, that insertion is
 * followed by an existence check and an update instruction whose PARAM value lists the fields the
 * row supplied. Lines whose marker column does not match CodeLigneClient give null, which
 * M_Client.Load skips.
 */
using System;
using System.Text;
using ImportationClient.Xml;
using piu_Referencier.Common;
using RepGestionBase.Replication;
using TemplateObjet;

namespace ImportationClient.Client
{
    partial class Common
    {
        /// <summary>
        /// Returns null for a non-client line, otherwise one instruction (insert) or three (insert,
        /// if-not-exist, update), which the import form sends in list order. A negative column
        /// index in Param makes an array access throw, and Load wraps that error with the line
        /// number.
        /// </summary>
        public static Instructions GetInstructionsClientFromString(String Text, ParamClient Param)
        {
            Instruction Ins;
            String[] Colonnes;
            // Splits the raw line into columns using the separator and text encoding chosen in the
            // parameters; every index used below refers into this array.
            Colonnes = Text.Split(Param.Separateur, Param.Encoding);
            //check code ligne
            if ((Colonnes.Length > Param.LigneClient) && (Colonnes[Param.LigneClient] == Param.CodeLigneClient))
            {
                // Reached only when the row has a column at index LigneClient holding exactly
                // CodeLigneClient; e.g. with LigneClient 0 and CodeLigneClient "C", the row
                // "C;123;DUPONT" passes and "H;123;DUPONT" gives null.
                Instructions _ResultIns = new Instructions();
                // Insertion instruction for object type CLCLI with field type "E". TITRE is always
                // set to the constant "1" rather than read from a column. Most other columns are
                // taken only when their index is below Colonnes.Length, so a short row simply
                // omits those fields. The three DATEN values are built as year/month/day from
                // three separate untrimmed columns, e.g. day "05", month "03", year "1980" give
                // "1980/03/05".
                Ins = new Instruction {TypeInstruction = eTypeInstruction.eTIInsertion, TypeObjet = "CLCLI", Code = "", TypeChamp = "E"};
                // Without UpdateClient, this single-instruction list is what the method returns.
                _ResultIns.Add(Ins);
                //IDENT
                if (Param.Ident < Colonnes.Length)
                    Ins.LChamp.Add("IDENT", Colonnes[Param.Ident].TrimEnd(' '));
                //NOM
                if (Param.Nom < Colonnes.Length)
                    Ins.LChamp.Add("NOM", Colonnes[Param.Nom].TrimEnd(' '));
                //PRENOM
                if (Param.Prenom < Colonnes.Length)
                    Ins.LChamp.Add("PRENOM", Colonnes[Param.Prenom].TrimEnd(' '));
                //TITRE
                Ins.LChamp.Add("TITRE", "1");
                //ADRESSE1
                if (Param.Adresse1 < Colonnes.Length)
                    Ins.LChamp.Add("ADRESSE1", Colonnes[Param.Adresse1].TrimEnd(' '));
                //ADRESSE2
                if (Param.Adresse2 < Colonnes.Length)
                    Ins.LChamp.Add("ADRESSE2", Colonnes[Param.Adresse2].TrimEnd(' '));
                //ADRESSE3
                if (Param.Adresse3 < Colonnes.Length)
                    Ins.LChamp.Add("ADRESSE3", Colonnes[Param.Adresse3].TrimEnd(' '));
                //CODEPOSTAL
                if (Param.CodePostal < Colonnes.Length)
                    Ins.LChamp.Add("CODEPOSTAL", Colonnes[Param.CodePostal].TrimEnd(' '));
                //VILLE
                if (Param.Ville < Colonnes.Length)
                    Ins.LChamp.Add("VILLE", Colonnes[Param.Ville].TrimEnd(' '));
                //PAYS
                if (Param.Pays < Colonnes.Length)
                    Ins.LChamp.Add("PAYS", Colonnes[Param.Pays].TrimEnd(' '));
                //TELEPHONE
                if (Param.Tel1 < Colonnes.Length)
                    Ins.LChamp.Add("TELEPHONE", Colonnes[Param.Tel1].TrimEnd(' '));
                //TELEPHONE TRAVAIL
                if (Param.Tel2 < Colonnes.Length)
                    Ins.LChamp.Add("TELTRAVAIL", Colonnes[Param.Tel2].TrimEnd(' '));
                //TELEPHONE PORTABLE
                if (Param.Tel3 < Colonnes.Length)
                    Ins.LChamp.Add("TELPORTABLE", Colonnes[Param.Tel3].TrimEnd(' '));
                //FAX
                if (Param.Fax < Colonnes.Length)
                    Ins.LChamp.Add("FAX", Colonnes[Param.Fax].TrimEnd(' '));
                //MAIL
                if (Param.Mail < Colonnes.Length)
                    Ins.LChamp.Add("MAIL", Colonnes[Param.Mail].TrimEnd(' '));
                //SEXE
                if (Param.Sexe < Colonnes.Length)
                    Ins.LChamp.Add("SEXE", Colonnes[Param.Sexe].TrimEnd(' '));
                //DATEN1
                if ((Param.Jour1 < Colonnes.Length) && (Param.Mois1 < Colonnes.Length) && (Param.Annee1 < Colonnes.Length))
                    Ins.LChamp.Add("DATEN1", Colonnes[Param.Annee1] + "/" + Colonnes[Param.Mois1] + "/" + Colonnes[Param.Jour1]);
                //DATEN2
                if ((Param.Jour2 < Colonnes.Length) && (Param.Mois2 < Colonnes.Length) && (Param.Annee2 < Colonnes.Length))
                    Ins.LChamp.Add("DATEN2", Colonnes[Param.Annee2] + "/" + Colonnes[Param.Mois2] + "/" + Colonnes[Param.Jour2]);
                //DATEN3
                if ((Param.Jour3 < Colonnes.Length) && (Param.Mois3 < Colonnes.Length) && (Param.Annee3 < Colonnes.Length))
                    Ins.LChamp.Add("DATEN3", Colonnes[Param.Annee3] + "/" + Colonnes[Param.Mois3] + "/" + Colonnes[Param.Jour3]);
                //DATECREATIONCLIENT
                if (Param.DateCreation < Colonnes.Length)
                {
                    // With DateInternational, a day/month/year value is reversed into
                    // year/month/day, e.g. "25/12/2019" becomes "2019/12/25". Otherwise the column
                    // is passed through unchanged and untrimmed.
                    if (Param.DateInternational)
                    {
                        string[] PartiesDate = Colonnes[Param.DateCreation].Split('/');
                        // A value that does not split into exactly three parts, such as
                        // "2019-12-25" or an empty cell, leaves DATECREATIONCLIENT out of the
                        // insertion entirely.
                        if (PartiesDate.Length == 3)
                        {
                            Ins.LChamp.Add("DATECREATIONCLIENT", PartiesDate[2] + '/' + PartiesDate[1] + '/' + PartiesDate[0]);
                        }
                    }
                    else
                        Ins.LChamp.Add("DATECREATIONCLIENT", Colonnes[Param.DateCreation]);
                }
                //DATEVALIDITE
                if (Param.DateValidite < Colonnes.Length)
                {
                    // Same reversal as the creation date, applied to the validity date column.
                    if (Param.DateInternational)
                    {
                        string[] PartiesDate = Colonnes[Param.DateValidite].Split('/');
                        // Here too, anything other than three '/'-separated parts drops the field.
                        if (PartiesDate.Length == 3)
                        {
                            Ins.LChamp.Add("DATEVALIDITE", PartiesDate[2] + '/' + PartiesDate[1] + '/' + PartiesDate[0]);
                        }
                    }
                    else
                        Ins.LChamp.Add("DATEVALIDITE", Colonnes[Param.DateValidite]);
                }
                //CRITERE1
                if (Param.Critere1 < Colonnes.Length)
                    Ins.LChamp.Add("CRITERE1", Colonnes[Param.Critere1].TrimEnd(' '));
                //CRITERE2
                if (Param.Critere2 < Colonnes.Length)
                    Ins.LChamp.Add("CRITERE2", Colonnes[Param.Critere2].TrimEnd(' '));
                //CRITERE3
                if (Param.Critere3 < Colonnes.Length)
                    Ins.LChamp.Add("CRITERE3", Colonnes[Param.Critere3].TrimEnd(' '));
                //MEMO
                if (Param.Memo < Colonnes.Length)
                    Ins.LChamp.Add("MEMO", Colonnes[Param.Memo].TrimEnd(' '));
                //MAGASIN
                if (Param.Magasin < Colonnes.Length)
                    Ins.LChamp.Add("CENTRALE", Colonnes[Param.Magasin].TrimEnd(' '));
                //TYPECARTE
                if (Param.TypeCarte < Colonnes.Length)
                    Ins.LChamp.Add("TYPECARTE", Colonnes[Param.TypeCarte].TrimEnd(' '));
                //NARTICLE
                if (Param.NArticle < Colonnes.Length)
                    Ins.LChamp.Add("NARTICLE", Colonnes[Param.NArticle].TrimEnd(' '));
                //VENTE
                if (Param.Vente < Colonnes.Length)
                    Ins.LChamp.Add("VENTE", Colonnes[Param.Vente].TrimEnd(' '));
                //NPASSAGE
                if (Param.NPassage < Colonnes.Length)
                    Ins.LChamp.Add("NPASSAGE", Colonnes[Param.NPassage].TrimEnd(' '));
                //MONTANTCADEAUX
                if (Param.MontantCadeaux < Colonnes.Length)
                    Ins.LChamp.Add("MONTANTCADEAUX", Colonnes[Param.MontantCadeaux].TrimEnd(' '));
                //NPOINT
                if (Param.NPoint < Colonnes.Length)
                    Ins.LChamp.Add("NPOINT", Colonnes[Param.NPoint].TrimEnd(' '));
                //TVENTE
                if (Param.TVente < Colonnes.Length)
                    Ins.LChamp.Add("TVENTE", Colonnes[Param.TVente].TrimEnd(' '));
                //TARTICLE
                if (Param.TArticle < Colonnes.Length)
                    Ins.LChamp.Add("TARTICLE", Colonnes[Param.TArticle].TrimEnd(' '));
                //TPASSAGE
                if (Param.TPassage < Colonnes.Length)
                    Ins.LChamp.Add("TPASSAGE", Colonnes[Param.TPassage].TrimEnd(' '));
                //PRESTATION
                if (Param.PRem < Colonnes.Length)
                    Ins.LChamp.Add("PRESTATION", Colonnes[Param.PRem].TrimEnd(' '));
                //EAN
                string Ean = "";
                // Unlike the other fields, EAN is always added, as an empty string when its column
                // is beyond the row.
                if (Param.Ean < Colonnes.Length)
                    Ean = Colonnes[Param.Ean].TrimEnd(' ');
                // With CalCulKeyEAN, a non-empty code shorter than 12 characters is padded with
                // five spaces and converted by EanKey.GetLongCodeFromSmallCode. Codes of 12 or
                // more characters are kept as read.
                if (Param.CalCulKeyEAN)
                {
                    if ((Ean!="")&&(Ean.Length<12))
                    {
                        // Trailing spaces are trimmed from the converted result, so the padding
                        // added for the call does not reach the stored value.
                        Ean = piu_Referencier.Common.ManipString.EanKey.GetLongCodeFromSmallCode(Ean + "     ").TrimEnd(' ');
                    }
                }
                // Commas are turned into dots before storing, e.g. "123,4" becomes "123.4".
                Ins.LChamp.Add("EAN", Ean.Replace(',','.'));
                //PASSWORD
                if (Param.MotDePasse < Colonnes.Length)
                    Ins.LChamp.Add("PASSWORD", Colonnes[Param.MotDePasse].TrimEnd(' '));

                // In update mode the result is rebuilt as insert, then an existence check, then an
                // update. Both of the new instructions are keyed only on the IDENT value already
                // stored in the insertion.
                if (Param.UpdateClient)
                {
                    Instruction InsIfNotExist;
                    // The list is rebuilt with the insertion first, so it precedes the two
                    // instructions added at the end.
                    _ResultIns = new Instructions();
                    _ResultIns.Add(Ins);
                    // The existence check carries only IDENT, with field type "S" rather than the
                    // insertion's "E".
                    InsIfNotExist = new Instruction();
                    InsIfNotExist.TypeInstruction = eTypeInstruction.eTIIfNotExist;
                    InsIfNotExist.TypeObjet = "CLCLI";
                    InsIfNotExist.Code = "";
                    InsIfNotExist.TypeChamp = "S";
                    InsIfNotExist.LChamp = new ChampCollection();
                    InsIfNotExist.LChamp.Add("IDENT", Ins.LChamp["IDENT"].Valeur);
                    Instruction InsUpdate;
                    // The update instruction also names the client by IDENT. Which fields it
                    // changes is given by the PARAM value assembled below.
                    InsUpdate = new Instruction();
                    InsUpdate.TypeInstruction = eTypeInstruction.eTIUpDate;
                    InsUpdate.TypeObjet = "CLCLI";
                    InsUpdate.Code = "";
                    InsUpdate.TypeChamp = "S";
                    InsUpdate.LChamp = new ChampCollection();
                    InsUpdate.LChamp.Add("IDENT", Ins.LChamp["IDENT"].Valeur);
                    // Collects the names of the fields to update, using the same index checks as
                    // the insertion. Fields whose column lies beyond the row are therefore left
                    // out of the list.
                    piu_Referencier.Common.UpdateFields ChampsMisAJour=new piu_Referencier.Common.UpdateFields();
                    if (Param.DateCreation < Colonnes.Length)
                        ChampsMisAJour.Add("DATECREATIONCLIENT");
                    if (Param.Nom < Colonnes.Length)
                        ChampsMisAJour.Add("NOM");
                    if (Param.Prenom < Colonnes.Length)
                        ChampsMisAJour.Add("PRENOM");
                    if (Param.Adresse1 < Colonnes.Length)
                        ChampsMisAJour.Add("ADRESSE1");
                    if (Param.Adresse2 < Colonnes.Length)
                        ChampsMisAJour.Add("ADRESSE2");
                    if (Param.Adresse3 < Colonnes.Length)
                        ChampsMisAJour.Add("ADRESSE3");
                    if (Param.CodePostal < Colonnes.Length)
                        ChampsMisAJour.Add("CODEPOSTAL");
                    if (Param.Ville < Colonnes.Length)
                        ChampsMisAJour.Add("VILLE");
                    if (Param.Pays < Colonnes.Length)
                        ChampsMisAJour.Add("PAYS");
                    if (Param.Tel1 < Colonnes.Length)
                        ChampsMisAJour.Add("TELEPHONE");
                    if (Param.Tel2 < Colonnes.Length)
                        ChampsMisAJour.Add("TELTRAVAIL");
                    if (Param.Tel3 < Colonnes.Length)
                        ChampsMisAJour.Add("TELPORTABLE");
                    if (Param.Fax < Colonnes.Length)
                        ChampsMisAJour.Add("FAX");
                    // When UpdateMailDisable is set, the name MAIL_OLD is listed instead of MAIL.
                    if (Param.Mail < Colonnes.Length)
                    {
                        if (!Param.UpdateMailDisable)
                            ChampsMisAJour.Add("MAIL");
                        else
                            ChampsMisAJour.Add("MAIL_OLD");
                    }
                    if (Param.Sexe < Colonnes.Length)
                        ChampsMisAJour.Add("SEXE");
                    if ((Param.Jour1 < Colonnes.Length) && (Param.Mois1 < Colonnes.Length) && (Param.Annee1 < Colonnes.Length))
                        ChampsMisAJour.Add("DATEN1");
                    if ((Param.Jour2 < Colonnes.Length) && (Param.Mois2 < Colonnes.Length) && (Param.Annee2 < Colonnes.Length))
                        ChampsMisAJour.Add("DATEN2");
                    if ((Param.Jour3 < Colonnes.Length) && (Param.Mois3 < Colonnes.Length) && (Param.Annee3 < Colonnes.Length))
                        ChampsMisAJour.Add("DATEN3");
                    if (Param.Critere1 < Colonnes.Length)
                        ChampsMisAJour.Add("CRITERE1");
                    if (Param.Critere2 < Colonnes.Length)
                        ChampsMisAJour.Add("CRITERE2");
                    if (Param.Critere3 < Colonnes.Length)
                        ChampsMisAJour.Add("CRITERE3");
                    if (Param.Memo < Colonnes.Length)
                        ChampsMisAJour.Add("MEMO");
                    if (Param.Magasin < Colonnes.Length)
                        ChampsMisAJour.Add("CENTRALE");
                    if (Param.TypeCarte < Colonnes.Length)
                        ChampsMisAJour.Add("TYPECARTE");
                    if (Param.DateValidite < Colonnes.Length)
                        ChampsMisAJour.Add("DATEVALIDITE");
                    // A NARTICLE column also brings the name NARTICLEA into the list.
                    if (Param.NArticle < Colonnes.Length)
                    {
                        ChampsMisAJour.Add("NARTICLE");
                        ChampsMisAJour.Add("NARTICLEA");
                    }
                    if (Param.Vente < Colonnes.Length)
                        ChampsMisAJour.Add("VENTE");
                    if (Param.NPassage < Colonnes.Length)
                        ChampsMisAJour.Add("NPASSAGE");
                    if (Param.MontantCadeaux < Colonnes.Length)
                        ChampsMisAJour.Add("MONTANTCADEAUX");
                    // Likewise, NPOINT brings PNPOINT along with it.
                    if (Param.NPoint < Colonnes.Length)
                    {
                        ChampsMisAJour.Add("NPOINT");
                        ChampsMisAJour.Add("PNPOINT");
                    }
                    if (Param.TVente < Colonnes.Length)
                        ChampsMisAJour.Add("TVENTE");
                    if (Param.TArticle < Colonnes.Length)
                        ChampsMisAJour.Add("TARTICLE");
                    if (Param.TPassage < Colonnes.Length)
                        ChampsMisAJour.Add("TPASSAGE");
                    if (Param.PRem < Colonnes.Length)
                        ChampsMisAJour.Add("PRESTATION");
                    if (Param.Ean < Colonnes.Length)
                        ChampsMisAJour.Add("EAN");
                    if (Param.MotDePasse < Colonnes.Length)
                        ChampsMisAJour.Add("PASSWORD");

                    // These four names are appended whatever the row contains, each as an
                    // UpdateField with OperatorType "+" rather than a plain name.
                    piu_Referencier.Common.UpdateField UpFld;
                    UpFld = new piu_Referencier.Common.UpdateField();
                    UpFld.FieldName = "GROUPES";
                    UpFld.OperatorType = "+";
                    ChampsMisAJour.Add(UpFld);
                    UpFld = new piu_Referencier.Common.UpdateField();
                    UpFld.FieldName = "VENTELIB";
                    UpFld.OperatorType = "+";
                    ChampsMisAJour.Add(UpFld);
                    UpFld = new piu_Referencier.Common.UpdateField();
                    UpFld.FieldName = "ARTICLELIB";
                    UpFld.OperatorType = "+";
                    ChampsMisAJour.Add(UpFld);
                    UpFld = new piu_Referencier.Common.UpdateField();
                    UpFld.FieldName = "CADEAULIB";
                    UpFld.OperatorType = "+";
                    ChampsMisAJour.Add(UpFld);


                    // The collected names are serialised into a single PARAM field, using "/" as
                    // the separator together with the listed flag values.
                    InsUpdate.LChamp.Add("PARAM", ChampsMisAJour.ToString("/", false, false, true, true, true, false));
                    // Appended after the insertion, so the order sent is insertion, existence
                    // check, update.
                    _ResultIns.Add(InsIfNotExist);
                    _ResultIns.Add(InsUpdate);
                }
                return _ResultIns;
            }
            // Non-client lines, with too few columns or a different marker, give null instead of
            // an empty list.
            return null;




            
        }
    }
}
