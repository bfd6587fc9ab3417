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
        /// Builds the instructions for one line, or returns null when the line code column is
        /// missing or doesn't match CodeLigneClient.
        /// </summary>
        public static Instructions GetInstructionsClientFromString(String Text, ParamClient Param)
        {
            Instruction Ins;
            String[] L;
            System.Globalization.CultureInfo formatFrancais;
            formatFrancais = new System.Globalization.CultureInfo("fr-FR");
            L = Text.Split(Param.Separateur, Param.Encoding);
            //check code ligne
            if ((L.Length > Param.LigneClient) && (L[Param.LigneClient] == Param.CodeLigneClient))
            {
                Instructions _ResultIns = new Instructions();
                // The insert is always the first instruction, even in update mode.
                Ins = new Instruction {TypeInstruction = eTypeInstruction.eTIInsertion, TypeObjet = "CLCLI", Code = "", TypeChamp = "E"};
                _ResultIns.Add(Ins);
                //IDENT
                if (Param.Ident < L.Length)
                    Ins.LChamp.Add("IDENT", L[Param.Ident].TrimEnd(' '));
                //NOM
                if (Param.Nom < L.Length)
                    Ins.LChamp.Add("NOM", L[Param.Nom].TrimEnd(' '));
                //PRENOM
                if (Param.Prenom < L.Length)
                    Ins.LChamp.Add("PRENOM", L[Param.Prenom].TrimEnd(' '));
                //TITRE
                Ins.LChamp.Add("TITRE", "1");
                //ADRESSE1
                if (Param.Adresse1 < L.Length)
                    Ins.LChamp.Add("ADRESSE1", L[Param.Adresse1].TrimEnd(' '));
                //ADRESSE2
                if (Param.Adresse2 < L.Length)
                    Ins.LChamp.Add("ADRESSE2", L[Param.Adresse2].TrimEnd(' '));
                //ADRESSE3
                if (Param.Adresse3 < L.Length)
                    Ins.LChamp.Add("ADRESSE3", L[Param.Adresse3].TrimEnd(' '));
                //CODEPOSTAL
                if (Param.CodePostal < L.Length)
                    Ins.LChamp.Add("CODEPOSTAL", L[Param.CodePostal].TrimEnd(' '));
                //VILLE
                if (Param.Ville < L.Length)
                    Ins.LChamp.Add("VILLE", L[Param.Ville].TrimEnd(' '));
                //PAYS
                if (Param.Pays < L.Length)
                    Ins.LChamp.Add("PAYS", L[Param.Pays].TrimEnd(' '));
                //TELEPHONE
                if (Param.Tel1 < L.Length)
                    Ins.LChamp.Add("TELEPHONE", L[Param.Tel1].TrimEnd(' '));
                //TELEPHONE TRAVAIL
                if (Param.Tel2 < L.Length)
                    Ins.LChamp.Add("TELTRAVAIL", L[Param.Tel2].TrimEnd(' '));
                //TELEPHONE PORTABLE
                if (Param.Tel3 < L.Length)
                    Ins.LChamp.Add("TELPORTABLE", L[Param.Tel3].TrimEnd(' '));
                //FAX
                if (Param.Fax < L.Length)
                    Ins.LChamp.Add("FAX", L[Param.Fax].TrimEnd(' '));
                //MAIL
                if (Param.Mail < L.Length)
                    Ins.LChamp.Add("MAIL", L[Param.Mail].TrimEnd(' '));
                //SEXE
                if (Param.Sexe < L.Length)
                    Ins.LChamp.Add("SEXE", L[Param.Sexe].TrimEnd(' '));
                //DATEN1
                if ((Param.Jour1 < L.Length) && (Param.Mois1 < L.Length) && (Param.Annee1 < L.Length))
                    Ins.LChamp.Add("DATEN1", L[Param.Annee1] + "/" + L[Param.Mois1] + "/" + L[Param.Jour1]);
                //DATEN2
                if ((Param.Jour2 < L.Length) && (Param.Mois2 < L.Length) && (Param.Annee2 < L.Length))
                    Ins.LChamp.Add("DATEN2", L[Param.Annee2] + "/" + L[Param.Mois2] + "/" + L[Param.Jour2]);
                //DATEN3
                if ((Param.Jour3 < L.Length) && (Param.Mois3 < L.Length) && (Param.Annee3 < L.Length))
                    Ins.LChamp.Add("DATEN3", L[Param.Annee3] + "/" + L[Param.Mois3] + "/" + L[Param.Jour3]);
                //DATECREATIONCLIENT
                if (Param.DateCreation < L.Length)
                {
                    // With DateInternational, day/month/year becomes year/month/day, e.g.
                    // 05/03/2020 gives 2020/03/05; a value without exactly three parts is left
                    // out.
                    if (Param.DateInternational)
                    {
                        string[] V = L[Param.DateCreation].Split('/');
                        if (V.Length == 3)
                        {
                            Ins.LChamp.Add("DATECREATIONCLIENT", V[2] + '/' + V[1] + '/' + V[0]);
                        }
                    }
                    else
                        Ins.LChamp.Add("DATECREATIONCLIENT", L[Param.DateCreation]);
                }
                //DATEVALIDITE
                if (Param.DateValidite < L.Length)
                {
                    if (Param.DateInternational)
                    {
                        string[] V = L[Param.DateValidite].Split('/');
                        if (V.Length == 3)
                        {
                            Ins.LChamp.Add("DATEVALIDITE", V[2] + '/' + V[1] + '/' + V[0]);
                        }
                    }
                    else
                        Ins.LChamp.Add("DATEVALIDITE", L[Param.DateValidite]);
                }
                //CRITERE1
                if (Param.Critere1 < L.Length)
                    Ins.LChamp.Add("CRITERE1", L[Param.Critere1].TrimEnd(' '));
                //CRITERE2
                if (Param.Critere2 < L.Length)
                    Ins.LChamp.Add("CRITERE2", L[Param.Critere2].TrimEnd(' '));
                //CRITERE3
                if (Param.Critere3 < L.Length)
                    Ins.LChamp.Add("CRITERE3", L[Param.Critere3].TrimEnd(' '));
                //MEMO
                if (Param.Memo < L.Length)
                    Ins.LChamp.Add("MEMO", L[Param.Memo].TrimEnd(' '));
                //MAGASIN
                if (Param.Magasin < L.Length)
                    Ins.LChamp.Add("CENTRALE", L[Param.Magasin].TrimEnd(' '));
                //TYPECARTE
                if (Param.TypeCarte < L.Length)
                    Ins.LChamp.Add("TYPECARTE", L[Param.TypeCarte].TrimEnd(' '));
                //NARTICLE
                if (Param.NArticle < L.Length)
                    Ins.LChamp.Add("NARTICLE", L[Param.NArticle].TrimEnd(' '));
                //VENTE
                if (Param.Vente < L.Length)
                    Ins.LChamp.Add("VENTE", L[Param.Vente].TrimEnd(' '));
                //NPASSAGE
                if (Param.NPassage < L.Length)
                    Ins.LChamp.Add("NPASSAGE", L[Param.NPassage].TrimEnd(' '));
                //MONTANTCADEAUX
                if (Param.MontantCadeaux < L.Length)
                    Ins.LChamp.Add("MONTANTCADEAUX", L[Param.MontantCadeaux].TrimEnd(' '));
                //NPOINT
                if (Param.NPoint < L.Length)
                    Ins.LChamp.Add("NPOINT", L[Param.NPoint].TrimEnd(' '));
                //TVENTE
                if (Param.TVente < L.Length)
                    Ins.LChamp.Add("TVENTE", L[Param.TVente].TrimEnd(' '));
                //TARTICLE
                if (Param.TArticle < L.Length)
                    Ins.LChamp.Add("TARTICLE", L[Param.TArticle].TrimEnd(' '));
                //TPASSAGE
                if (Param.TPassage < L.Length)
                    Ins.LChamp.Add("TPASSAGE", L[Param.TPassage].TrimEnd(' '));
                //PRESTATION
                if (Param.PRem < L.Length)
                    Ins.LChamp.Add("PRESTATION", L[Param.PRem].TrimEnd(' '));
                //EAN
                string Ean = "";
                // EAN is always sent, as an empty string when its column is missing.
                if (Param.Ean < L.Length)
                    Ean = L[Param.Ean].TrimEnd(' ');
                if (Param.CalCulKeyEAN)
                {
                    // A non-empty code shorter than 12 characters is padded with five spaces and
                    // expanded to a long code.
                    if ((Ean!="")&&(Ean.Length<12))
                    {
                        Ean = piu_Referencier.Common.ManipString.EanKey.GetLongCodeFromSmallCode(Ean + "     ").TrimEnd(' ');
                    }
                }
                // Commas become dots, e.g. 123,4 gives 123.4.
                Ins.LChamp.Add("EAN", Ean.Replace(',','.'));
                //PASSWORD
                if (Param.MotDePasse < L.Length)
                    Ins.LChamp.Add("PASSWORD", L[Param.MotDePasse].TrimEnd(' '));

                // Update mode sends three instructions: insert, an if-not-exist check on IDENT,
                // then an update keyed on IDENT.
                if (Param.UpdateClient)
                {
                    Instruction InsU;
                    _ResultIns = new Instructions();
                    _ResultIns.Add(Ins);
                    InsU = new Instruction();
                    InsU.TypeInstruction = eTypeInstruction.eTIIfNotExist;
                    InsU.TypeObjet = "CLCLI";
                    InsU.Code = "";
                    InsU.TypeChamp = "S";
                    InsU.LChamp = new ChampCollection();
                    // Reading IDENT here assumes the Ident column was present in the line.
                    InsU.LChamp.Add("IDENT", Ins.LChamp["IDENT"].Valeur);
                    Instruction InsUp;
                    InsUp = new Instruction();
                    InsUp.TypeInstruction = eTypeInstruction.eTIUpDate;
                    InsUp.TypeObjet = "CLCLI";
                    InsUp.Code = "";
                    InsUp.TypeChamp = "S";
                    InsUp.LChamp = new ChampCollection();
                    InsUp.LChamp.Add("IDENT", Ins.LChamp["IDENT"].Valeur);
                    // The update touches only fields whose column exists in this line, matching
                    // what the insert filled in.
                    piu_Referencier.Common.UpdateFields Par=new piu_Referencier.Common.UpdateFields();
                    if (Param.DateCreation < L.Length)
                        Par.Add("DATECREATIONCLIENT");
                    if (Param.Nom < L.Length)
                        Par.Add("NOM");
                    if (Param.Prenom < L.Length)
                        Par.Add("PRENOM");
                    if (Param.Adresse1 < L.Length)
                        Par.Add("ADRESSE1");
                    if (Param.Adresse2 < L.Length)
                        Par.Add("ADRESSE2");
                    if (Param.Adresse3 < L.Length)
                        Par.Add("ADRESSE3");
                    if (Param.CodePostal < L.Length)
                        Par.Add("CODEPOSTAL");
                    if (Param.Ville < L.Length)
                        Par.Add("VILLE");
                    if (Param.Pays < L.Length)
                        Par.Add("PAYS");
                    if (Param.Tel1 < L.Length)
                        Par.Add("TELEPHONE");
                    if (Param.Tel2 < L.Length)
                        Par.Add("TELTRAVAIL");
                    if (Param.Tel3 < L.Length)
                        Par.Add("TELPORTABLE");
                    if (Param.Fax < L.Length)
                        Par.Add("FAX");
                    if (Param.Mail < L.Length)
                    {
                        // With UpdateMailDisable, MAIL_OLD is listed instead of MAIL.
                        if (!Param.UpdateMailDisable)
                            Par.Add("MAIL");
                        else
                            Par.Add("MAIL_OLD");
                    }
                    if (Param.Sexe < L.Length)
                        Par.Add("SEXE");
                    if ((Param.Jour1 < L.Length) && (Param.Mois1 < L.Length) && (Param.Annee1 < L.Length))
                        Par.Add("DATEN1");
                    if ((Param.Jour2 < L.Length) && (Param.Mois2 < L.Length) && (Param.Annee2 < L.Length))
                        Par.Add("DATEN2");
                    if ((Param.Jour3 < L.Length) && (Param.Mois3 < L.Length) && (Param.Annee3 < L.Length))
                        Par.Add("DATEN3");
                    if (Param.Critere1 < L.Length)
                        Par.Add("CRITERE1");
                    if (Param.Critere2 < L.Length)
                        Par.Add("CRITERE2");
                    if (Param.Critere3 < L.Length)
                        Par.Add("CRITERE3");
                    if (Param.Memo < L.Length)
                        Par.Add("MEMO");
                    if (Param.Magasin < L.Length)
                        Par.Add("CENTRALE");
                    if (Param.TypeCarte < L.Length)
                        Par.Add("TYPECARTE");
                    if (Param.DateValidite < L.Length)
                        Par.Add("DATEVALIDITE");
                    if (Param.NArticle < L.Length)
                    {
                        Par.Add("NARTICLE");
                        // NARTICLE and NPOINT each also list a companion field, NARTICLEA and
                        // PNPOINT.
                        Par.Add("NARTICLEA");
                    }
                    if (Param.Vente < L.Length)
                        Par.Add("VENTE");
                    if (Param.NPassage < L.Length)
                        Par.Add("NPASSAGE");
                    if (Param.MontantCadeaux < L.Length)
                        Par.Add("MONTANTCADEAUX");
                    if (Param.NPoint < L.Length)
                    {
                        Par.Add("NPOINT");
                        Par.Add("PNPOINT");
                    }
                    if (Param.TVente < L.Length)
                        Par.Add("TVENTE");
                    if (Param.TArticle < L.Length)
                        Par.Add("TARTICLE");
                    if (Param.TPassage < L.Length)
                        Par.Add("TPASSAGE");
                    if (Param.PRem < L.Length)
                        Par.Add("PRESTATION");
                    if (Param.Ean < L.Length)
                        Par.Add("EAN");
                    if (Param.MotDePasse < L.Length)
                        Par.Add("PASSWORD");

                    piu_Referencier.Common.UpdateField UpFld;
                    UpFld = new piu_Referencier.Common.UpdateField();
                    // These four fields always use the "+" operator, whatever the line holds.
                    UpFld.FieldName = "GROUPES";
                    UpFld.OperatorType = "+";
                    Par.Add(UpFld);
                    UpFld = new piu_Referencier.Common.UpdateField();
                    UpFld.FieldName = "VENTELIB";
                    UpFld.OperatorType = "+";
                    Par.Add(UpFld);
                    UpFld = new piu_Referencier.Common.UpdateField();
                    UpFld.FieldName = "ARTICLELIB";
                    UpFld.OperatorType = "+";
                    Par.Add(UpFld);
                    UpFld = new piu_Referencier.Common.UpdateField();
                    UpFld.FieldName = "CADEAULIB";
                    UpFld.OperatorType = "+";
                    Par.Add(UpFld);


                    // The field list travels as one "/"-separated string in the PARAM field of the
                    // update.
                    InsUp.LChamp.Add("PARAM", Par.ToString("/", false, false, true, true, true, false));
                    _ResultIns.Add(InsU);
                    _ResultIns.Add(InsUp);
                }
                return _ResultIns;
            }
            return null;




            
        }
    }
}
