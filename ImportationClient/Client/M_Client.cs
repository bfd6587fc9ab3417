/*
 * Turns a delimited client file into replication instructions, with at most one client family per
 * data line. Load resolves the member, address and code table descriptions, fills the country,
 * card-type and store lookups from the database, skips the header lines and splits each remaining
 * line into _Liste. It then calls ConstructionClient, which reads that row through the small
 * position helpers. Each helper takes a 1-based column number from _ParamClient and falls back to
 * a default when the column is unmapped, missing or unreadable. _Liste, the lookups and the field
 * descriptions are shared state, so they must be filled by Load before any helper runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using piu_Referencier.Common;
using DesignProgress;
using RepGestionSQL;
using ImportationClient.Xml;
using InfosReaders;
using Parametre;
using piu_Referencier.EDI;
using logger;
using RepGestionBase.Replication;
using GestionBase;
using GestionBase.ClassWrite;
using RepCommon;
using TemplateObjet;
using LienSGBDM;
using IOLicence;
using Clients;
using TemplateObjet.API;

namespace ImportationClient.Client
{
    partial class M_Client
    {
        /// <summary>
        /// Table descriptions resolved by Load; the DescriptionChamp fields below come from them
        /// and supply the Taille used to truncate each value.
        /// </summary>
        InfoTable _Membre;
        InfoTable _Adresses;
        InfoTable _Code;
        DescriptionChamp _Nom;
        DescriptionChamp _Prenom;
        DescriptionChamp _Ident;
        DescriptionChamp _Tel1;
        DescriptionChamp _Tel2;
        DescriptionChamp _Tel3;
        DescriptionChamp _Fax;
        DescriptionChamp _Adresse1;
        DescriptionChamp _Adresse2;
        DescriptionChamp _Adresse3;
        DescriptionChamp _Code_Postal;
        DescriptionChamp _MotDePasse;
        DescriptionChamp _Ville;
        DescriptionChamp _Ean;
        DescriptionChamp _Mail;
        /// <summary>
        /// Column positions and options from the mapping, set by the constructor; positions are
        /// 1-based and 0 means the column is not mapped.
        /// </summary>
        ParamClient _ParamClient;
        /// <summary>
        /// en-GB culture set by the constructor; integers and decimals are parsed with it after
        /// commas are turned into dots.
        /// </summary>
        IFormatProvider _Format;
        InfosMagasins _InfosMagasins;
        /// <summary>
        /// Country name to country number, filled by Load. _Pays looks up the lower-cased field,
        /// and the default Dictionary comparer is case-sensitive, so a match needs the stored name
        /// to be in lower case.
        /// </summary>
        Dictionary<string, string> _DicPays;
        /// <summary>
        /// Card-type label to card-type number, filled by Load and looked up by _TypeCarte under
        /// the same lower-case rule.
        /// </summary>
        Dictionary<string, string> _DicCarte;
        /// <summary>
        /// Fields of the current data line; Load replaces it before each ConstructionClient call,
        /// and every helper reads it.
        /// </summary>
        List<string> _Liste;


        /// <summary>
        /// Returns one entry per accepted data line; an entry can hold no instructions when
        /// ConstructionClient rejects the row.
        /// </summary>
        public Instructions Load(string NomFichier, Traitment Traitment, ProgressStep ProgressStep)
        {
            this._Membre = SGBDM.ListeConnexions.BaseSchema.ReturnObject("membre");
            this._Adresses = SGBDM.ListeConnexions.BaseSchema.ReturnObject("adresses");
            this._Code = SGBDM.ListeConnexions.BaseSchema.ReturnObject("code");
            this._Nom = this._Membre.Champs.ReturnObject("nom");
            this._Prenom = this._Membre.Champs.ReturnObject("prenom");
            this._Ident = this._Membre.Champs.ReturnObject("ident");
            this._Tel1 = this._Membre.Champs.ReturnObject("tel1");
            this._Tel2 = this._Membre.Champs.ReturnObject("tel2");
            this._Mail = this._Membre.Champs.ReturnObject("mail");
            this._Adresse1 = this._Adresses.Champs.ReturnObject("adresse1");
            this._Adresse2 = this._Adresses.Champs.ReturnObject("adresse2");
            this._Adresse3 = this._Adresses.Champs.ReturnObject("adresse3");
            this._Code_Postal = this._Adresses.Champs.ReturnObject("code_postal");
            this._MotDePasse = this._Membre.Champs.ReturnObject("motdepasse");
            this._Ville = this._Adresses.Champs.ReturnObject("ville");
            this._Tel3 = this._Adresses.Champs.ReturnObject("tel1");
            this._Fax = this._Adresses.Champs.ReturnObject("fax");
            this._Ean = this._Code.Champs.ReturnObject("code");

            // The lookups and the file read run inside the lock, but the field descriptions above
            // are assigned before it is taken.
            lock (this)
            {
                FileInfo File = new FileInfo(NomFichier);
                if (ProgressStep != null)
                {
                    // Progress is tracked only when a ProgressStep is passed: the total is the
                    // file size in bytes, and each line adds its length plus 2 for a CR LF
                    // terminator.
                    Traitment.Stats.ChangeToStep(0, File.Length);
                }
                // Store list used by _Magasin, whose fallback is entry 0.
                _InfosMagasins = InfosMagasin.CreateFromBase(Traitment, SGBDM.ListeConnexions, null);
                _DicPays = new Dictionary<string, string>();
                SQLDirectReader l_ReaderPays = new SQLDirectReader(SGBDM.ListeConnexions, "SELECT DISTINCT pays, no_pays FROM pays");
                l_ReaderPays.DatasTraitment += new SQLDirectReader.DataTraitmentEventHandler(delegate(SQLDirectReader Reader, SQLReaderResult SqlDataResult)
                {
                    while (SqlDataResult.DataReader.Read())
                    {
                        Reader.CancelCheck();
                        // DISTINCT works on both columns, so one name can come back with two
                        // numbers; only the first pair read is kept.
                        if (!_DicPays.ContainsKey(SqlDataResult.DataReader.GetString(0)))
                        {
                            _DicPays.Add(SqlDataResult.DataReader.GetString(0), SqlDataResult.DataReader.GetString(1));
                        }
                    }
                });

                l_ReaderPays.Execute(Traitment);

                _DicCarte = new Dictionary<string, string>();
                SQLDirectReader l_Reader = new SQLDirectReader(SGBDM.ListeConnexions, "SELECT DISTINCT libelle, no_typecarte  FROM typecarte");
                l_Reader.DatasTraitment += new SQLDirectReader.DataTraitmentEventHandler(delegate(SQLDirectReader Reader, SQLReaderResult SqlDataResult)
                {
                    while (SqlDataResult.DataReader.Read())
                    {
                        Reader.CancelCheck();
                        if (!_DicCarte.ContainsKey(SqlDataResult.DataReader.GetString(0)))
                        {
                            _DicCarte.Add(SqlDataResult.DataReader.GetString(0), SqlDataResult.DataReader.GetString(1));
                        }
                    }
                });

                l_Reader.Execute(Traitment);

                Instructions l_Instruction = new Instructions();
                using (StreamReader l_StreamReader = new StreamReader(NomFichier, _Encoding(_ParamClient.Encoding)))
                {
                    // Skips LigneEntete lines, stopping early if the file is shorter than that.
                    for (int i = 0; i < _ParamClient.LigneEntete; i++)
                    {
                        if (!l_StreamReader.EndOfStream)
                        {
                            string l_Ligne = l_StreamReader.ReadLine();
                            if (ProgressStep != null)
                            {
                                Traitment.Stats.CurrentNbMade += l_Ligne.Length + 2;
                            }
                        }
                    }

                    while (!l_StreamReader.EndOfStream)
                    {
                        string Texte = l_StreamReader.ReadLine();
                        // Lines of 10 characters or fewer produce no instruction but are still
                        // counted in progress.
                        if (Texte.Length > 10)
                        {
                            _Liste = LecteurFile.AvSplit(Texte, _ParamClient.Separateur);
                            // When LigneClient is set, that 1-based column must equal
                            // CodeLigneClient, ignoring case. Lines that fail this test skip the
                            // progress update through continue. A row with fewer columns than
                            // LigneClient makes the indexer throw.
                            if (_ParamClient.LigneClient > 0)
                            {
                                if (_ParamClient.CodeLigneClient.ToLower() != _Liste[_ParamClient.LigneClient - 1].ToLower()) continue;
                            }
                            // Adds whatever ConstructionClient returns for this row, including an
                            // empty result.
                            l_Instruction.Add(this.ConstructionClient(Traitment));
                        }
                        if (ProgressStep != null) 
                        {
                            Traitment.Stats.CurrentNbMade += Texte.Length + 2;
                        }
                    }
                }
                return l_Instruction;
            }
        }

        /// <summary>
        /// Maps the mapping's encoding choice to a .NET Encoding; any other value throws
        /// UEG_Exception carrying the value's name.
        /// </summary>
        private Encoding _Encoding(TEncoding TEncoding)
        {
            switch (TEncoding)
            {
                case TEncoding.Default:
                    return System.Text.Encoding.Default;
                case TEncoding.Ascii:
                    return System.Text.Encoding.ASCII;
                case TEncoding.BigEndianUnicode:
                    return System.Text.Encoding.BigEndianUnicode;
                case TEncoding.Unicode:
                    return System.Text.Encoding.Unicode;
                case TEncoding.UTF32:
                    return System.Text.Encoding.UTF32;
                case TEncoding.UTF7:
                    return System.Text.Encoding.UTF7;
                case TEncoding.UTF8:
                    return System.Text.Encoding.UTF8;

                default: throw new UEG_Exception(16777316, TEncoding.ToString());
            }
        }

        private string _ALaBonneTaille(string Donnee, DescriptionChamp DChamp)
        {
            // Cuts the text to the column size: with a Taille of 6, "Dupont-Martin" gives
            // "Dupont", and shorter text stays whole.
            return Donnee.Substring(0, Math.Min(Convert.ToInt32(DChamp.Taille), Donnee.Length));
        }

        private string _Champ(int Position, DescriptionChamp DChamp)
        {
            // Position 1 reads _Liste[0]; 0, a negative number or a position past the end of the
            // row gives "".
            if (Position <= 0 || Position > _Liste.Count) return "";

            return this._ALaBonneTaille(_Liste[Position - 1].Trim(), DChamp);
        }

        private string _Tel(int Position, DescriptionChamp DChamp)
        {
            if (Position <= 0 || Position > _Liste.Count) return "";

            // Keeps only the digits before truncating, so "01 23-45" becomes "012345".
            return this._ALaBonneTaille(this.FiltreTel(_Liste[Position - 1].Trim()), DChamp);
        }

        private string _Text(int Position)
        {
            if (Position <= 0 || Position > _Liste.Count) return "";

            return _Liste[Position - 1].Trim();
        }

        private Sexe _Sex(int Position, string Ident)
        {
            // A recognised word in the sex column wins; otherwise the title decides, and
            // ConstructionClient has already lower-cased it in Ident.
            if (Position > 0 && Position <= _Liste.Count)
            {
                string l_Sexe = _Liste[Position - 1].Trim().ToLower();
                switch (l_Sexe)
                {
                    case "f":
                    case "femme":
                    case "femmes":
                    case "fille":
                    case "filles":
                        return Sexe.F;
                    case "h":
                    case "homme":
                    case "hommes":
                    case "garçon":
                    case "garcon":
                    case "garçons":
                    case "garcons":
                    case "g":
                        return Sexe.M;
                }
            }
            switch (Ident)
            {
                case "mme":
                case "mell":
                    return Sexe.F;
                case "mr":
                case "m.":
                    return Sexe.M;

            }
            // When neither the column nor the title is recognised, the result is Sexe.Null.
            return Sexe.Null;
        }

        private int _Jour(int Position)
        {
            if (Position <= 0 || Position > _Liste.Count) return 0;

            // Convert.ToInt32 rejects a decimal point, so "12,5" fails here and goes on to the
            // date parse.
            string Jour = _Liste[Position - 1].Trim().Replace(',', '.');
            try
            {
                // A whole number outside 1–31 returns 0 without the date parse; only text that is
                // not an integer, such as a full date, reaches FormatDate.GetDate, whose day is
                // then used.
                int Value = Convert.ToInt32(Jour, _Format);
                if (Value >= 1 && Value <= 31) return Value;
            }
            catch
            {
                try
                {
                    DateTime Date = FormatDate.GetDate(Jour);
                    return Date.Day;
                }
                catch
                {
                    return 0;
                }
            }
            return 0;
        }

        private int _Mois(int Position)
        {
            if (Position <= 0 || Position > _Liste.Count) return 0;

            string Mois = _Liste[Position - 1].Trim().Replace(',', '.');
            try
            {
                // Same pattern as _Jour with a range of 1–12; a full date in the column gives its
                // month.
                int Value = Convert.ToInt32(Mois, _Format);
                if (Value >= 1 && Value <= 12) return Value;
            }
            catch
            {
                try
                {
                    DateTime Date = FormatDate.GetDate(Mois);
                    return Date.Month;
                }
                catch
                {
                    return 0;
                }
            }
            return 0;
        }

        private int _Annee(int Position)
        {
            if (Position <= 0 || Position > _Liste.Count) return 0;

            string Annee = _Liste[Position - 1].Trim().Replace(',', '.');
            try
            {
                int Value = Convert.ToInt32(Annee, _Format);
                // 0 stays 0, values of 1900 and above are kept, and values below 100 get 1900
                // added (85 gives 1985). Values from 100 to 1899 give 0.
                if (Value == 0) return 0;
                if (Value >= 1900) return Value;
                if (Value < 100) return Value + 1900;
            }
            catch
            {
                try
                {
                    DateTime Date = FormatDate.GetDate(Annee);
                    return Date.Year;
                }
                catch
                {
                    return 0;
                }
            }
            return 0;
        }

        private string _Magasin(int Position)
        {
            // If the column is unmapped, the value is not a number or any step of the lookup
            // throws, the first store in _InfosMagasins is used.
            if (Position <= 0 || Position > _Liste.Count) return _InfosMagasins[0].NoMagasin;

            try
            {
                string Value = _Liste[Position - 1].Trim();
                return _InfosMagasins.GetByCodeMagasin(Convert.ToInt32(Value)).NoMagasin;
            }
            catch
            {
                return _InfosMagasins[0].NoMagasin;
            }
        }

        private string _Pays(int Position)
        {
            // An unmapped column or an unknown name falls back to the user's default country.
            if (Position <= 0 || Position > _Liste.Count) return CurrentUser.Params.Comportement.PaysDefaut;

            string Value = _Liste[Position - 1].Trim().ToLower();

            if (_DicPays.ContainsKey(Value)) return _DicPays[Value];

            return CurrentUser.Params.Comportement.PaysDefaut;
        }

        private string _TypeCarte(int Position)
        {
            // An unmapped column or an unknown label falls back to OptionClient.CarteDefaut.
            if (Position <= 0 || Position > _Liste.Count) return OptionClient.CarteDefaut;

            string Value = _Liste[Position - 1].Trim().ToLower();

            if (_DicCarte.ContainsKey(Value)) return _DicCarte[Value];

            return OptionClient.CarteDefaut;
        }

        private DateTime _Date(int Position, bool DateInternational)
        {
            // An unmapped column gives the current date and time, while a parsed date keeps only
            // its date part.
            if (Position <= 0 || Position > _Liste.Count) return DateTime.Now;

            if (DateInternational) return this._DateInternational(Position);

            try
            {
                string Date = _Liste[Position - 1].Trim();

                DateTime Result = FormatDate.GetDate(Date);

                return Result.Date;
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Unlike the other helpers, this one does not check Position, so _Date and _DateNull check
        /// it before calling.
        /// </summary>
        public DateTime _DateInternational(int Position)
        {
            string Date = _Liste[Position - 1].Trim();

            // Reuses the digit filter to drop separators, so a value written as yyyy-MM-dd becomes
            // eight digits.
            Date = this.FiltreTel(Date);

            try
            {
                // Six digits are read as yyMMdd with 2000 added to the year, and eight digits as
                // yyyyMMdd. Any other length, or an impossible day or month, gives DateTime.Now.
                if (Date.Length == 6)
                {
                    return new DateTime(Convert.ToInt32(Date.Substring(0, 2)) + 2000, Convert.ToInt32(Date.Substring(2, 2)), Convert.ToInt32(Date.Substring(4, 2)));
                }

                if (Date.Length == 8)
                {
                    return new DateTime(Convert.ToInt32(Date.Substring(0, 4)), Convert.ToInt32(Date.Substring(4, 2)), Convert.ToInt32(Date.Substring(6, 2)));
                }
            }
            catch
            {
                return DateTime.Now;
            }

            return DateTime.Now;
        }


        private int _Int(int Position)
        {
            if (Position <= 0 || Position > _Liste.Count) return 0;
            try
            {
                string Value = _Liste[Position - 1].Trim().Replace(',', '.');
                // Only whole numbers are read: "3.5" or "3,5" throws and gives 0.
                return Convert.ToInt32(Value, _Format);
            }
            catch
            {
                return 0;
            }
        }

        private decimal _Decimal(int Position)
        {
            if (Position <= 0 || Position > _Liste.Count) return 0;

            try
            {
                string Value = _Liste[Position - 1].Trim().Replace(',', '.');
                // After the comma is turned into a dot, "12,50" and "12.50" both read as 12.50
                // under en-GB.
                return Convert.ToDecimal(Value, _Format);
            }
            catch
            {
                return 0;
            }
        }

        private DateTime _DateNull(int Position, bool DateInternational)
        {
            // Like _Date, but a missing or unreadable value gives DateTime.MinValue; the
            // international branch still returns DateTime.Now on failure.
            if (Position <= 0 || Position > _Liste.Count) return DateTime.MinValue;

            if (DateInternational) return this._DateInternational(Position);

            try
            {
                string Date = _Liste[Position - 1].Trim();

                DateTime Result = FormatDate.GetDate(Date);

                return Result.Date;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        public string FiltreTel(string Tel)
        {
            string Retour = "";

            foreach (char c in Tel)
            {
                // Only the ASCII digits 0–9 are kept; every other character is dropped.
                if (c >= '0' && c <= '9') Retour = Retour + c;
            }

            return Retour;
        }

        /// <summary>
        /// Builds one family from _Liste. A new family is made when Ean is unmapped or the code is
        /// unknown, and an existing member is loaded when its code is found and UpdateClient is on.
        /// An empty result is returned when the code is on a card with no member, when the member
        /// exists and updating is off, or when both name and first name are empty.
        /// </summary>
        private Instructions ConstructionClient(Traitment Traitment)
        {
            string NoMembre = "";
            TFamilleClient FamilleClient = null;

            if (_ParamClient.Ean == 0)
            {
                //On créer une fiche client pas Ean
                FamilleClient = TFamilleClient.CreateFamilleClient();
            }
            else
            {
                string l_Ean = this.ReEan();
                bool EanUtilisable = true;
                // The code is matched with its leading zeros removed and single quotes doubled;
                // ConditionCode adds a further condition on the code table alias c.
                SQLDirectReader l_ReaderEan = new SQLDirectReader(SGBDM.ListeConnexions, string.Format(@"SELECT cc.no_carte, ca.no_membre FROM carte AS ca
                                                                                                          LEFT JOIN codecarte AS cc ON(ca.no_carte = cc.no_carte)
                                                                                                          LEFT JOIN code AS c ON(c.no_code = cc.no_code)
                                                                                                   WHERE c.code = '{0}' AND ({1})"
                                                                                                    , l_Ean.TrimStart(new char[] { '0' }).Replace("'", "''")
                                                                                                    , ConditionCode.RetourWhereClient("c")));
                l_ReaderEan.DatasTraitment += new SQLDirectReader.DataTraitmentEventHandler(delegate(SQLDirectReader Reader, SQLReaderResult SqlDataResult)
                {
                    while (SqlDataResult.DataReader.Read())
                    {
                        // The WHERE on c.code forces the joins to match, so column 0 is filled in
                        // every row. A row with a null member marks the code unusable, and any
                        // other row sets NoMembre, with the last row read winning.
                        if (!SqlDataResult.DataReader.IsDBNull(0) && SqlDataResult.DataReader.IsDBNull(1))
                        {
                            EanUtilisable = false;
                        }
                        else
                        {
                            NoMembre = SqlDataResult.DataReader.GetString(1);
                        }
                    }
                });

                l_ReaderEan.Execute(Traitment);

                // A code that sits on a card without a member yields no instructions for this row.
                if (!EanUtilisable) return new Instructions();

                if (NoMembre == "")
                {
                    //On créer une fiche client par l'Ean
                    FamilleClient = TFamilleClient.CreateFamilleClient();
                }
                else 
                {
                    if (_ParamClient.UpdateClient)
                    {
                        // The reader is built without SQL text; its raw handler passes it to
                        // CreateFamilleClientToMembre to load the existing family.
                        SQLDirectReader l_ReaderClient = new SQLDirectReader(SGBDM.ListeConnexions);
                        l_ReaderClient.RawTraitement += new SQLDirectReader.RawTraitementEventHandler(delegate(SQLDirectReader Reader)
                            {
                                FamilleClient = TFamilleClient.CreateFamilleClientToMembre(NoMembre, Reader);
                            });

                        l_ReaderClient.Execute(Traitment); 
                    }
                    else return new Instructions();
                }

                
            }

            // Only the first member, the family address and the member's first card are filled
            // from the row.
            TMembre l_Membre = FamilleClient.Membres[0];

            TAdresses l_Adresse = FamilleClient.Adresses;

            TCarte l_Carte = l_Membre.Cartes[0];

            l_Membre.Ident = this._Champ(_ParamClient.Ident, this._Ident).ToLower();
            l_Membre.Nom = this._Champ(_ParamClient.Nom, this._Nom).ToLower();
            l_Membre.Prenom = this._Champ(_ParamClient.Prenom, this._Prenom).ToLower();

            // A row with neither name nor first name produces nothing, even when its code matched
            // an existing member.
            if (l_Membre.Nom == "" && l_Membre.Prenom == "")
            {
                return new Instructions();
            }

            if (_ParamClient.MotDePasse > 0 && _ParamClient.MotDePasse <= _Liste.Count)
            {
                // The password is stored as the hex MD5 of its trimmed UTF-8 bytes, with no
                // lower-casing or truncation.
                l_Membre.MotDePasse = Md5Hash.HexaHash(Encoding.UTF8.GetBytes(_Liste[_ParamClient.MotDePasse - 1].Trim()));
            }

            l_Membre.Tel1 = this._Tel(_ParamClient.Tel1, this._Tel1);
            l_Membre.Tel2 = this._Tel(_ParamClient.Tel2, this._Tel2);

            // With UpdateMailDisable on, the mail is set only for a new family, where NoMembre is
            // still empty; when Ean is 0 that is every row.
            if (!_ParamClient.UpdateMailDisable || NoMembre == "")
            {
                l_Membre.Mail = this._Champ(_ParamClient.Mail, this._Mail);
            }

            // The mapping's Tel3 column fills the address's tel1 field, with that field's size.
            l_Adresse.Tel1 = this._Tel(_ParamClient.Tel3, this._Tel3);
            l_Adresse.Fax = this._Tel(_ParamClient.Fax, this._Fax);
            l_Adresse.Adresse1 = this._Champ(_ParamClient.Adresse1, this._Adresse1);
            l_Adresse.Adresse2 = this._Champ(_ParamClient.Adresse2, this._Adresse2);
            l_Adresse.Adresse3 = this._Champ(_ParamClient.Adresse3, this._Adresse3);
            l_Adresse.Code_Postal = this._Champ(_ParamClient.CodePostal, this._Code_Postal);
            l_Adresse.Ville = this._Champ(_ParamClient.Ville, this._Ville);
            l_Adresse.No_Pays = this._Pays(_ParamClient.Pays);

            l_Membre.Sexe = this._Sex(_ParamClient.Sexe, l_Membre.Ident);

            l_Membre.JJ1 = this._Jour(_ParamClient.Jour1);
            l_Membre.MM1 = this._Mois(_ParamClient.Mois1);
            l_Membre.AA1 = this._Annee(_ParamClient.Annee1);

            l_Membre.JJ2 = this._Jour(_ParamClient.Jour2);
            l_Membre.MM2 = this._Mois(_ParamClient.Mois2);
            l_Membre.AA2 = this._Annee(_ParamClient.Annee2);

            l_Membre.JJ3 = this._Jour(_ParamClient.Jour3);
            l_Membre.MM3 = this._Mois(_ParamClient.Mois3);
            l_Membre.AA3 = this._Annee(_ParamClient.Annee3);

            l_Membre.Crit1 = this._Int(_ParamClient.Critere1);
            l_Membre.Crit2 = this._Int(_ParamClient.Critere2);
            l_Membre.Crit3 = this._Int(_ParamClient.Critere3);

            l_Membre.Memo = this._Text(_ParamClient.Memo);

            l_Membre.TypeMailingMembre = TypeMailingMembre.Null;
            l_Membre.No_SequencePhoto = "%nil%";

            FamilleClient.No_Magasin = this._Magasin(_ParamClient.Magasin);
            // DateCreation is read twice, once for the family and once for the card; with no
            // column, each read takes its own DateTime.Now.
            FamilleClient.Date_Create = this._Date(_ParamClient.DateCreation, _ParamClient.DateInternational);

            l_Carte.No_TypeCarte = this._TypeCarte(_ParamClient.TypeCarte);
            l_Carte.Date_Emit = this._Date(_ParamClient.DateCreation, _ParamClient.DateInternational);
            l_Carte.N_Article = this._Int(_ParamClient.NArticle);
            l_Carte.N_Passage = this._Int(_ParamClient.NPassage);
            l_Carte.N_Point = this._Int(_ParamClient.NPoint);
            l_Carte.Vente = this._Decimal(_ParamClient.Vente);
            l_Carte.Montant_Cadeaux = this._Decimal(_ParamClient.MontantCadeaux);
            l_Carte.Total_Article = this._Int(_ParamClient.TArticle);
            l_Carte.Total_Passage = this._Int(_ParamClient.TPassage);
            l_Carte.Total_Vente = this._Decimal(_ParamClient.TVente);
            l_Carte.Date_Validite = this._DateNull(_ParamClient.DateValidite, _ParamClient.DateInternational);
            l_Carte.P_Rem = this._Decimal(_ParamClient.PRem);


            //Code EAN
            l_Carte.CodeCartes[0].Code.Code = this.ReEan();

            // The filled family is turned into the instructions that write it.
            return FamilleClient.InstructionWrite();
        }

        public string ReEan()
        {
            // The code column is lower-cased and truncated to the code field size, then passed
            // through Ean13.CalculEan when CalCulKeyEAN is set. ConstructionClient calls ReEan
            // twice per row: once for the database lookup and once to set the card's code.
            if (_ParamClient.CalCulKeyEAN)
            {
                return Ean13.CalculEan(_Champ(_ParamClient.Ean, this._Ean).ToLower());
            }
            else
            {
                return this._Champ(_ParamClient.Ean, this._Ean).ToLower();
            }
        }
    }
}
