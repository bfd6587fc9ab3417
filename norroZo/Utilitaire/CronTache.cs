/*
 * Defines a scheduled task, cron-style: six schedule lists (minute, hour, day of month, month,
 * year, day of week) are parsed from comma lists or "*". They are used both to test whether a
 * moment matches and to search for the next matching minute. Tasks are read from the crontab table
 * through a SQL reader, instantiated as the plugin subclass named by the stored operation entry,
 * and written back as insert or update instructions. The public Run wraps the subclass's protected
 * Run with progress reporting, a rights check, an optional lateness guard, storage of last and
 * next execution, and an optional HTML report by mail. SendFiles delivers result files, optionally
 * zipped one by one, over FTP, into a directory, as an internal message or by e-mail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;

using RepCommon;
using TemplateObjet;
using TemplateObjet.API.SmalltalkHelper;
using TemplateObjet.API;
using RepGestionBase;
using RepGestionBase.Replication;
using RepGestionSQL;
using logger;
using NetworkLayer.Utilitaires;
using PlugIns;
using norroZo.IMail;
using LoadResources;

namespace norroZo.Utilitaire
{
	public class CronTache
	{
		/// <summary>
		/// Lock taken by both SetDateString overloads, NeedExecute(DateTime) and GetDateString, so
		/// these never interleave while the schedule arrays are replaced or read.
		/// </summary>
		protected readonly object ObjSyncCron = new object();
		/// <summary>
		/// Defaults for a task built in code: report only on error, and push progress to the
		/// general display. LoadCronFromDataReader overwrites this with the stored options column.
		/// </summary>
		public   CronTabOptions Flags    = CronTabOptions.SendOnlyWhenError | CronTabOptions.OSDInform;
		public   string         Libelle = "";
		public   string         NoProfil = "";
		public   string         NoReplicateur = "";
		public   string         NoTache = "";
		public   string         SendReportTo = "";
		public   DateTime       LastExecution;
		public   DateTime       NextExecution;

		/// <summary>
		/// Each schedule array is null for "*" (any value), as produced by MakeConsistent and read
		/// back by IsListed and PutBloc; otherwise it holds the values in the order they were
		/// written.
		/// </summary>
		private int[] _Minutes;
		private int[] _Heures;
		private int[] _Jours;
		private int[] _Mois;
		private int[] _Annee;
		private int[] _JdS;
		private string _Config = "";
		/// <summary>
		/// Cached result of the plugin lookup; it is cleared whenever PluginEntryName is assigned,
		/// so the next PluginInfos access searches again.
		/// </summary>
		private PluginCronTache _PluginInfos = null;
		private string _PluginEntryName = null; // le champ opération mémorise cette valeur

		#region Accesseurs
		public virtual string Config { get { return _Config; } set { _Config = value; } }
		#endregion

		/// <summary>
		/// Resolves the plugin lazily from _PluginEntryName and caches it. It never returns null: a
		/// missing entry name or an unknown plugin raises ArgumentException instead.
		/// </summary>
		public PluginCronTache PluginInfos
		{
			get
			{
				if (_PluginInfos is null == true)
				{
					if (_PluginEntryName == null || _PluginEntryName == "")
						throw new ArgumentException(LoadResources.LoadPack.StringFormat("Aucun plugin indiqué pour la tâche «{0}» !", Libelle));

					_PluginInfos = PluginManager.DefaultManager.SearchCronTaskByEntryName(_PluginEntryName);
					if (_PluginInfos is null == true)
						throw new ArgumentException(LoadResources.LoadPack.StringFormat("Le plugin «{0}» pour la tâche CRON souhaitée est introuvable !", _PluginEntryName));
				}
				return  _PluginInfos;
			}
		  }

		/// <summary>
		/// True when the current time is more than one hour away from NextExecution in either
		/// direction, because the absolute value is taken. Example: NextExecution at 10:00 gives
		/// true at 11:30 and also at 08:30, false at 10:45.
		/// </summary>
		public  bool     InLate 
		{ 
			get 
			{
				TimeSpan span = DateTime.Now - NextExecution;
				return Math.Abs(span.TotalHours) > 1.0;
			}
		}

		/// <summary>
		/// The setter drops the cached plugin so a renamed entry is resolved afresh on the next
		/// PluginInfos access.
		/// </summary>
		public String   PluginEntryName     { get => _PluginEntryName; set { _PluginEntryName = value; _PluginInfos = null; }}
		
		#region Gestion événements
		public delegate void UploadProgressEventHandler( CronTache Tache, UploadProgressEventArgs Args );
		/// <summary>
		/// Carries the remote file name and a batch-wide percentage computed in _SendFTP, not the
		/// percentage of the single file.
		/// </summary>
		public class UploadProgressEventArgs
		{
			public int     PercentProgress = 0;
			public string  RemoteFileName  = "";
			public UploadProgressEventArgs( string RemoteFile, int Progress )
			{
				PercentProgress = Progress;
				RemoteFileName  = RemoteFile;
			}
		}

		public event UploadProgressEventHandler UploadProgress;
		#endregion

		/// <summary>
		/// Filled by the subclass's Run override. IsError and Message decide whether and what the
		/// report says, and Attachments are added to the report mail.
		/// </summary>
		public class CronTacheRunOutArgs
		{
			public bool    IsError = false;
			public string  Message = "";
			public readonly List<UMessageAttachment> Attachments = new List<UMessageAttachment>();
		}

		/// <summary>
		/// These getters hand out the internal arrays directly; null stands for a "*" field.
		/// </summary>
		public int[]    Minutes            { get => _Minutes; }
		public int[]    Heures             { get => _Heures; }
		public int[]    Jours	            { get => _Jours; }
		public int[]    JdS	            { get => _JdS; }
		public int[]    Mois	            { get => _Mois; }
		public int[]    Annee	            { get => _Annee; }

		/// <summary>
		/// ResultsFiles and ResultsFinalNames are parallel arrays: entry i is a local path and the
		/// name it must have at the destination, and an empty path skips that slot. Any other
		/// protocol than the listed ones sends nothing and raises no error. DeleteFiles removes,
		/// after success or failure, whatever paths are left in ResultsFiles, which are the zips
		/// when Compression is set.
		/// </summary>
		public void SendFiles( ContexteReplicateur ctx, VNWURL UploadURL, String EmailAddress, String NoDestinataire, String Destinataires, String Subject, String Body, String[] ResultsFiles, String[] ResultsFinalNames, bool DeleteFiles, bool Compression )
		{
			try
			{
				// Checked before any file is moved, so a mismatch leaves every file in place; the
				// exception is still wrapped by the catch below.
				if( ResultsFiles.Length != ResultsFinalNames.Length )
					throw new UEG_Exception(16777344);

				if( Compression )
				{
					//compression des fichiers
					for( int cpt = 0; cpt < ResultsFiles.Length; cpt++ )
					if( ResultsFiles[cpt] != "" )
					{
						FileInfo file = new FileInfo(ResultsFiles[cpt]);
						// The file is first renamed to its final name in its own directory; a file
						// already there with that name is deleted, and a failure of that delete is
						// ignored.
						String dest = file.DirectoryName+"\\"+ResultsFinalNames[cpt];
						
						//copie le en attendant
						try { File.Delete(dest); }
						catch {}
						File.Move(ResultsFiles[cpt], dest);
						FileInfo fichierFinal = new FileInfo(dest);
						// The zip name is cut at the first dot, not the last. Example:
						// "bilan.v2.csv" gives "bilan.zip", and "bilan" with no dot gives
						// "bilan.zip".
						int indexPoint = fichierFinal.Name.IndexOf('.');
						
						//trouve son nom comprimé
						String nomcompresse = "";
						if( indexPoint >= 0 )
						{
							nomcompresse = fichierFinal.Name.Substring(0, indexPoint) + ".zip";
						}
						else
							nomcompresse = fichierFinal.Name + ".zip";
						
						String destination = file.DirectoryName + "\\"+nomcompresse;
						
						// The archive is closed before the underlying stream, through the nested
						// finally blocks, so the zip is completed even if AddFile throws.
						FileStream fzip = new FileStream(destination, FileMode.Create);
						try
						{
							ZipSecurizedArchive archive = new ZipSecurizedArchive(fzip);
							archive.Password = null;
							try
							{
								archive.AddFile(dest, ResultsFinalNames[cpt]);
							}
							finally
							{
								archive.Close();
							}
						}
						finally
						{
							fzip.Close();
						}
						
						
						//supprime l'origine
						try { File.Delete(dest); }
						catch {}
						
						// The slot now points at the zip, so the transport branches send it under
						// the .zip name and the final clean-up deletes it.
						ResultsFiles[cpt] = destination;
						ResultsFinalNames[cpt] = nomcompresse;
					}
				}
				
				// The protocol is compared in lower case; all four FTP variants share _SendFTP.
				switch( UploadURL.Protocol.ToLower() )
				{
					case "pftps":
					case "ftps" :
					case "pftp" :
					case "ftp" : _SendFTP(ctx, UploadURL, ResultsFiles, ResultsFinalNames); break;
					
					case "file":
					{
						// Separators are normalised and a trailing one is added when missing.
						// Example on Windows: "/srv/out" becomes "\srv\out\" before the file name
						// is appended.
						String dir = UploadURL.Path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
						if( dir.Length > 0 && dir[dir.Length - 1] != Path.AltDirectorySeparatorChar && dir[dir.Length - 1] != Path.DirectorySeparatorChar )
							dir += Path.DirectorySeparatorChar;
						
						for( int cpt = 0; cpt < ResultsFiles.Length; cpt++ )
						if( ResultsFiles[cpt] != "" ) 
						{
							// The existing target is removed first because File.Move refuses to
							// overwrite; File.Delete does not fail when the target is absent.
							File.Delete(dir + ResultsFinalNames[cpt]);
							File.Move(ResultsFiles[cpt], dir + ResultsFinalNames[cpt]);
						}
							
					} break;
					
					case "imsg":
					{
						// The array keeps one slot per input file, so slots for empty paths stay
						// null when passed to SendIMessage.
						RepGestionBase.Utilitaire.IMessage.MetierMsgAttachement[] list = new RepGestionBase.Utilitaire.IMessage.MetierMsgAttachement[ResultsFiles.Length];
						for( int cpt = 0; cpt < ResultsFiles.Length; cpt++ )
						{
							if( ResultsFiles[cpt] != "" )
								list[cpt] = RepGestionBase.Utilitaire.IMessage.MetierMsgAttachement.CreateFromFile(ResultsFiles[cpt], ResultsFinalNames[cpt], false);
						}
						// Sent as one message to the NoDestinataire number plus the Destinataires
						// list, with all files as attachments.
						ctx.Daemon.SendIMessage(ctx.ProgressTraitment, ctx.RepEnvironment, ctx.SqlConnection, LoadResources.LoadPack.Translate("Robot de tâche automatisées"), new string[]{NoDestinataire}, Destinataires, Subject, Body, LoadResources.LoadPack.Translate("Rapports de tâches"), list);
					} break;
					case "email":
					{
						UMessage message = new UMessage();
						// Several addresses may be given separated by ';', and each is trimmed
						// before being added.
						String[] mails = EmailAddress.Split(';');
						foreach( String m in mails )
							message.AddRecipient(m.Trim());
						message.Subject = Subject;
						message.BigBody = Body;
						
						// Like the other branches, this loop skips empty entries in ResultsFiles.
						if( ResultsFiles != null )
							for( int cpt = 0; cpt < ResultsFiles.Length; cpt++ )
								if( ResultsFiles[cpt] != "" )
									message.AddAttachment(UMessageAttachment.CreateFromFile(ResultsFiles[cpt], ResultsFinalNames[cpt], null, false), "", UMessageAttachmentZipMethod.Auto, null);
						
						message.Send(ctx, null);
					} break;
				}
			}
			catch( Exception err  )
			{
				// Every failure, including the length mismatch, is rethrown with the protocol in
				// the message and the original as inner exception.
				throw new Exception( LoadResources.LoadPack.StringFormat("Erreur lors de la sauvegarde du résultat sur le support choisi ({0})",  UploadURL.Protocol.ToLower() ), err );
			}
			finally
			{
				// Runs after both success and failure, so with DeleteFiles the local copies are
				// gone even when sending failed.
				if( DeleteFiles )
				{
					// supprime les fichiers inutiles
					for( int cpt = 0; cpt < ResultsFiles.Length; cpt++ )
						if(  ResultsFiles[cpt] != "" && File.Exists(ResultsFiles[cpt]) )
							File.Delete(ResultsFiles[cpt]);
				}
			}
		}

		/// <summary>
		/// Logs in, then for each non-empty slot deletes any remote file of the same name (errors
		/// ignored) and uploads. The cancellation state is checked between steps. fileNo is
		/// captured by the progress delegate and updated before each upload, so reports refer to
		/// the file in transfer.
		/// </summary>
		void _SendFTP(ContexteReplicateur ctx, VNWURL UploadURL, String[] ResultsFiles, String[] ResultsFinalNames)
		{
			FtpClient Client  = new FtpClient( ctx.Daemon.Config.Proxy );
			Client.URL        = UploadURL;
			int fileNo = 0;
			try
			{
				Client.Login(ctx.ProgressTraitment);

				// The relay is attached only if something is subscribed to UploadProgress when the
				// transfer starts.
				if( UploadProgress != null )
					Client.UploadProgress += ( FtpClient.UploadProgressEventHandler ) delegate( FtpClient Sender, FtpClient.UploadProgressEventArgs Args ) 
				{
					// The files already sent count in full and the current one by its FTP
					// percentage, over the file count. Example: the second of 4 files at 80%
					// reports 45, the progress of the whole batch.
					if( ResultsFiles.Length > 0 ) UploadProgress( this, new UploadProgressEventArgs(Args.RemoteFileName, (fileNo*100 + Args.PercentProgress)/ResultsFiles.Length) );
				};

				// Checked once after login so a cancellation requested during the connection stops
				// before the first file.
				ctx.ProgressTraitment.CancelCheck();

				for( int cpt = 0; cpt < ResultsFiles.Length; cpt++ )
				if( ResultsFiles[cpt] != "" ) 
				{
					// fileNo is the array index, so skipped empty slots still count toward the
					// batch percentage.
					fileNo = cpt;
					try
					{
						Client.DeleteRemoteFile(ctx.ProgressTraitment, ResultsFinalNames[cpt]);
						ctx.ProgressTraitment.CancelCheck();
					}
					catch {}
					Client.Upload(ctx.ProgressTraitment, ResultsFiles[cpt], ResultsFinalNames[cpt]);
					ctx.ProgressTraitment.CancelCheck();
				}
			}
			finally
			{
				// The connection is closed even when the login, an upload or a cancel check throws.
				Client.Close();
			}
		}

		/// <summary>
		/// Aliases every column as prefix_column so LoadCronFromDataReader can find it with the
		/// same prefix. Example: alias "c" yields "c.libelle AS c_libelle". The last execution is
		/// read through UPPER.
		/// </summary>
		public static string GetSQLFields(string alias_crontab)
		{
			return string.Format("{0}.no_crontab AS {0}_no_crontab, {0}.no_profil AS {0}_no_profil, {0}.libelle AS {0}_libelle, {0}.operation AS {0}_operation, {0}.args AS {0}_args, {0}.options AS {0}_options, UPPER({0}.lastexecution) AS {0}_lastexecution, {0}.minutes AS {0}_minutes, {0}.heures AS {0}_heures, {0}.jom AS {0}_jom, {0}.mois AS {0}_mois, {0}.annee AS {0}_annee, {0}.jos AS {0}_jos, {0}.no_rep_replicateur AS {0}_no_rep_replicateur, {0}.send_report_to AS {0}_send_report_to", alias_crontab);
		}
		
		/// <summary>
		/// Loads the tasks whose numbers are in Nos with one IN query; rows are turned into tasks
		/// by loadCronTache_DatasTraitment through the shared ContextReturnData list. The result
		/// follows reader order, and numbers with no row, or rows that fail to load, are simply
		/// absent.
		/// </summary>
		public static CronTache[] LoadFromNo(ProgressTraitment LoadTraitment, IDbConnection SqlConnection, params string[] Nos )
		{
			List<CronTache> list = new List<CronTache>();
			
			SQLDirectReader sqlDirectReader = new SQLDirectReader(SqlConnection, "SELECT " + GetSQLFields("c") + " FROM crontab AS c WHERE c.no_crontab IN (" + StringSQL.GenerationINCote(Nos) + ")" );
			sqlDirectReader.ContextReturnData = list;
			sqlDirectReader.DatasTraitment += new SQLDirectReader.DataTraitmentEventHandler(loadCronTache_DatasTraitment);
			sqlDirectReader.Execute(LoadTraitment);
			
			return list.ToArray();
		}
		
		/// <summary>
		/// The "c" alias must match the one used in LoadFromNo's query. A row that throws while
		/// loading, for instance an unknown plugin, is dropped silently, while cancellation is
		/// checked before each row.
		/// </summary>
		private static void loadCronTache_DatasTraitment(SQLDirectReader Reader, SQLReaderResult SqlDataResult  )
		{
			List<CronTache> list = (List<CronTache>)Reader.ContextReturnData;
			while( SqlDataResult.DataReader.Read() )
			{
				Reader.CancelCheck();
				
				try
				{
					CronTache tache = LoadCronFromDataReader(SqlDataResult.DataReader, "c");
					list.Add(tache);
				}
				catch {}
			}
		}
		
		/// <summary>
		/// The operation column is read first because CreateFromOperation decides which subclass to
		/// instantiate; the other columns are then copied into that instance. SetDateString already
		/// computes NextExecution from now, but that value is replaced at the end from
		/// LastExecution.
		/// </summary>
		public static CronTache LoadCronFromDataReader(IDataReader DataReader, string alias_crontab)
		{
			string operation                       = DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_operation"));
			CronTache result                       = CreateFromOperation(operation);

			result.NoTache                         = DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_no_crontab"));
			result.NoReplicateur                   = DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_no_rep_replicateur"));
			result.NoProfil                        = DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_no_profil"));
			result.Libelle                         = DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_libelle"));
			result.Config                          = DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_args"));
			result.Flags                           = (CronTabOptions)DataReader.GetInt32(DataReader.GetOrdinal(alias_crontab+"_options"));
			result.LastExecution                   = StringSQL.FromSQLUDateTime(DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_lastexecution")));
			result.SendReportTo                    = DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_send_report_to"));
			// Arguments follow the six-part overload order: minute, hour, day of month, day of
			// week, month, year.
			result.SetDateString(
			                     DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_minutes")),
			                     DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_heures")),
			                     DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_jom")),
			                     DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_jos")),
			                     DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_mois")),
			                     DataReader.GetString(DataReader.GetOrdinal(alias_crontab+"_annee"))
			                     );
			
			// A last execution older than the previous calendar year is moved to one year ago,
			// which bounds the search in GetNextExecution. Example: in year Y, a last run in Y-2
			// becomes now minus one year, while one in Y-1 is kept.
			if( result.LastExecution.Year < DateTime.Now.Year-1 )
				result.LastExecution = DateTime.Now.AddYears(-1);
			
			result.NextExecution = result.GetNextExecution(result.LastExecution);
			
			return result;
		}
		
		/// <summary>
		/// Builds the insert instructions for the system tasks of a new profile; NoTache is empty,
		/// so each InstructionSave yields an insert. All four schedules run at a fixed minute 0:
		/// purge daily at 00:00, update search on day of week 1 at 06:00 (master only, reported to
		/// User), replay daily at 22:00, maintenance on day of week 1 at 07:00.
		/// </summary>
		public static Instructions CreateCronTaskForNewRep(String No_Profil, String User, bool IsMaster )
		{
			Instructions result = new Instructions();
			CronTache tache;
			
			// purge du répertoire temp des fichiers de plus de 48h
			tache = new CronTache();
			tache.PluginEntryName = "RepDaemon|RepDaemon.TachesCron.PurgeTempFiles";
			tache.Flags |= CronTabOptions.SystemTask;
			tache.SetDateString("0", "0", "*", "*", "*", "*");
			tache.NoProfil = No_Profil;
			tache.Libelle = LoadResources.LoadPack.Translate("Purge du répertoire temporaire");
			result.Add(tache.InstructionSave());

			// recherche de mises à jour?
			if( IsMaster == true )
			{
				tache = new CronTache();
				tache.PluginEntryName = "RepDaemon|RepDaemon.TachesCron.SearchUpdate";
				tache.Flags |= CronTabOptions.SystemTask | CronTabOptions.SendOnlyWhenError;
				tache.SendReportTo = User;
				tache.SetDateString("0", "6", "*", "1", "*", "*");
				tache.NoProfil = No_Profil;
				tache.Libelle = LoadResources.LoadPack.Translate("Recherche de mises à jour");
				result.Add(tache.InstructionSave());
			}
			
			// replay des réceptions des ordres de mouvement planifiés rasé
			tache = new CronTache();
			tache.PluginEntryName = "RepDaemon|RepDaemon.TachesCron.RepostOperations";
			tache.Flags |= CronTabOptions.SystemTask | CronTabOptions.SendOnlyWhenError;
			tache.SetDateString("0", "22", "*", "*", "*", "*");
			tache.NoProfil = No_Profil;
			tache.Libelle = LoadResources.LoadPack.Translate("Remise en exploitation des opérations râtées");
			result.Add(tache.InstructionSave());
			
			// maintenance de la base
			tache = new CronTache();
			tache.PluginEntryName = "RepDaemon|RepDaemon.TachesCron.BDDMaintenance";
			tache.Flags |= CronTabOptions.SystemTask | CronTabOptions.SendOnlyWhenError;
			tache.SetDateString("0", "7", "*", "1", "*", "*");
			tache.NoProfil = No_Profil;
			tache.Libelle = LoadResources.LoadPack.Translate("Maintenance hebdomadaire de la base");
			result.Add(tache.InstructionSave());
			
			return result;
		}

		#region build
		/// <summary>
		/// A null or empty list acts as "*" and accepts any value.
		/// </summary>
		private bool IsListed(int[] table, int value)
		{
		    if( table == null || table.Length == 0 ) // *
		        return true;

			foreach(int i in table)
		    	if( i == value )
		        	return true;		        

  		    return false;
		}
		/// <summary>
		/// Starts one minute after LastExecution truncated to the minute, so the result is strictly
		/// later. It fixes the minute, then the hour, then loops over year and day filters until
		/// stable. It relies on lists being ascending: it takes the first entry not below the
		/// current value and uses entry 0 as the smallest. It returns 1 January 2000 when no run
		/// can be found.
		/// </summary>
		public DateTime GetNextExecution(DateTime LastExecution)
		{
		    int min_minute = 0;
		    int min_hour   = 0;
		    
		    DateTime result = new DateTime(LastExecution.Year, LastExecution.Month, LastExecution.Day, LastExecution.Hour, LastExecution.Minute, 0).AddMinutes(1);

			if( _Minutes != null && _Minutes.Length > 0 )
			{
				bool next_h = false;
				min_minute = _Minutes[0];
		    	for(int i = 0; i < _Minutes.Length; i++ )
		    	{
		        	// Example with minutes {0,30}: from 06:11 the first entry not below 11 is 30,
		        	// giving 06:30; from 06:41 none fits, so the time rolls to 07:00.
		        	if( result.Minute <= _Minutes[i] )
		        	{
		        	  next_h = true;
		        	  result = new DateTime(result.Year, result.Month, result.Day, result.Hour, _Minutes[i], 0);
		        	  break;
		        	}
		    	}

		    	if( next_h == false )
		        	result = new DateTime(result.Year, result.Month, result.Day, result.Hour, min_minute, 0).AddHours(1);
		    }

		    if( _Heures != null && _Heures.Length > 0 )
		    {
		    	bool next_d = false;
		    	min_hour = _Heures[0];
		    	for( int i = 0; i < _Heures.Length; i++ )
		    	{
		        	// A later listed hour resets the minute to the smallest listed one; the same
		        	// hour keeps the minute chosen above. Example with hours {6}: 07:00 matches
		        	// nothing and moves to 06:00 the next day.
		        	if( result.Hour < _Heures[i] )
		        	{
		            	next_d = true;
		            	result = new DateTime(result.Year, result.Month, result.Day, _Heures[i], min_minute, 0);
		            	break;
		        	}
		        	else if( result.Hour == _Heures[i] )
		        	{
		            	next_d = true;
		            	break;
		        	}
		    	}
		    	
		    	if( next_d == false )
		        	result = new DateTime(result.Year, result.Month, result.Day, min_hour, min_minute, 0).AddDays(1);
		    }

		    bool change;
		    do
		    {
		    	change = false;

			    if( _Annee != null && _Annee.Length > 0 )
			    {
			 	   	bool ok = false;
			        for( int i = 0; i < _Annee.Length; i++ )
			        {
			        	if( result.Year < _Annee[i] )
			            {
			            	change = true;
			            	ok     = true;
			            	// A later listed year restarts on 1 January at the first hour and
			            	// minute, and change forces the day filters to run again on that new
			            	// date.
			            	result = new DateTime(_Annee[i], 1, 1, min_hour, min_minute, 0);
			           		break;
			        	}
			        	else if( result.Year == _Annee[i] )
			        	{
			            	ok = true;
			           	 	break;
			        	}
			    	}
			    	
			    	// No listed year at or after the candidate, or a candidate more than 20 years
			    	// ahead, yields the no-run date.
			    	if( ok == false || result.Year > (DateTime.Now.Year+20)  )
			        	return new DateTime(2000, 1, 1);
			   	}

			    // Day-level fields are solved by stepping one day at a time until NeedExecute
			    // accepts the whole date, each step resetting the time to the first hour and
			    // minute.
			    if( (_JdS != null && _JdS.Length > 0) || (_Jours != null && _Jours.Length > 0) || (_Mois != null && _Mois.Length > 0) )
			    {
			    	int cmpt;
			    	for( cmpt = 0; NeedExecute(result) == false ; cmpt++ )
			    	{
			    		// The cap of 1461 steps covers about four years, leap day included. A
			    		// schedule such as day 30 of month 2 never matches and ends here with the
			    		// no-run date.
			    		if( cmpt > 365*4+1 )
			    			return new DateTime(2000, 1, 1);
			    		
			    		result = new DateTime(result.Year, result.Month, result.Day, min_hour, min_minute, 0).AddDays(1);
			    	}
			    }
		    } while(change == true);
		    
		    return result;
		}

		/// <summary>
		/// True only when every field matches; a null field accepts anything, seconds are ignored,
		/// and DayOfWeek counts Sunday as 0, matching the 0 to 6 range of the weekday list.
		/// </summary>
		public Boolean  NeedExecute( DateTime Now )
		{
		    lock(ObjSyncCron)
		    	if( IsListed(_Minutes, Now.Minute)
		     		&& IsListed(_Heures, Now.Hour)
		      		&& IsListed(_Mois, Now.Month)
		      		&& IsListed(_Annee, Now.Year)
		      		&& IsListed(_JdS, (int)Now.DayOfWeek)
		      		&& IsListed(_Jours, Now.Day) )
		 		return true;

		  	return false;
		}
		
		/// <summary>
		/// True when the next run after Start lies in the interval after Start up to and including
		/// End. Example: schedule at minute 3, Start 10:00 and End 10:05 give 10:03, so true; the
		/// no-run date is never after Start.
		/// </summary>
		public Boolean  NeedExecute( DateTime Start, DateTime End )
		{
			DateTime look = GetNextExecution(Start);
			if(look > Start && look <= End)
				return true;
			return false;
		}
		
		/// <summary>
		/// "*" becomes null; anything else is split on commas and parsed with Convert.ToInt32, so
		/// an empty or non-numeric part throws FormatException. Out-of-range values are replaced by
		/// min, not rejected: "75" for minutes becomes 0. Year passes -1 and is not checked. Order
		/// and duplicates are kept as written.
		/// </summary>
		private int[] MakeConsistent(string Str, int min, int max)
		{
		    if( Str == "*" ) // tout passe
		        return null;

		    String[] list = Str.Split(new Char[]{ ',' });
		    int[] bits = new int[list.Length];
		    
		    for( int cpt = 0; cpt < list.Length; cpt++ )
		    {
		        bits[cpt] = Convert.ToInt32(list[cpt]);
		        if( min > -1 && max > -1 ) // pas de controle pour l'année
		        {
		            if( bits[cpt] < min || bits[cpt] > max )
		                bits[cpt] = min;
		        }
		    }
		    
  		  	return bits;
		}

		/// <summary>
		/// Parts are space-separated in the order minute, hour, day of month, month, year, day of
		/// week, unlike the six-argument overload which takes day of week before month. Fewer than
		/// six parts throw. NextExecution is recomputed from now under the lock.
		/// </summary>
		public void SetDateString( string DateString )
		{
		    String[] buf;
		    lock(ObjSyncCron)
		    {
		        buf = DateString.Split(new Char[]{ ' ' });
		        _Minutes = MakeConsistent(buf[0], 0, 59);
		        _Heures = MakeConsistent(buf[1], 0, 23);
		        _Jours = MakeConsistent(buf[2], 1, 31);
		        _Mois = MakeConsistent(buf[3], 1, 12);
		        _Annee = MakeConsistent(buf[4], -1, -1);
		        _JdS = MakeConsistent(buf[5], 0, 6);
		        NextExecution = GetNextExecution(DateTime.Now);
		    }
		}

		/// <summary>
		/// Same parsing as the single-string overload, with the parts passed separately;
		/// NextExecution is recomputed from now.
		/// </summary>
		public void SetDateString(  String MinutePart,  String HeurePart,  String JourDuMoisPart,  String JourSemainePart,  String MoisPart,  String AnneePart  )
		{
		    lock(ObjSyncCron)
		    {
		        _Minutes      = MakeConsistent(MinutePart, 0, 59);
		        _Heures       = MakeConsistent(HeurePart, 0, 23);
		        _Jours        = MakeConsistent(JourDuMoisPart, 1, 31);
		        _Mois         = MakeConsistent(MoisPart, 1, 12);
		        _Annee        = MakeConsistent(AnneePart, -1, -1);
		        _JdS          = MakeConsistent(JourSemainePart, 0, 6);
		        NextExecution = GetNextExecution(DateTime.Now);
		    }
		}

		/// <summary>
		/// Inverse of MakeConsistent: null or empty gives "*", and {0,30} gives "0,30" by prefixing
		/// each value with a comma and dropping the first character.
		/// </summary>
		private String PutBloc(int[] bits)
		{
			if( bits == null || bits.Length == 0 )
				return "*";

			String result = "";
			foreach(int i in bits)
				result += "," + i.ToString();
  		  
		  	return result.Substring(1);
		}

		/// <summary>
		/// The order matches SetDateString(string), so this output can be fed back into it.
		/// </summary>
		public String GetDateString()
		{
		     String result;
		     lock(ObjSyncCron)
		         result = PutBloc(_Minutes)+" "
		         +PutBloc(_Heures)+" "
		         +PutBloc(_Jours)+" "
		         +PutBloc(_Mois)+" "
		         +PutBloc(_Annee)+" "
		         +PutBloc(_JdS);

		  return result;
		}
		#endregion

		/// <summary>
		/// Clamps to 0..100. When OSDInform is set the general display is used and the profile
		/// variant is skipped; only OSDInformProfil alone sends the progress tagged with NoProfil.
		/// </summary>
		private void SetProgression( ContexteReplicateur ctx, int progression )
		{
			if( progression > 100 )
				progression = 100;
			if( progression < 0 )
				progression = 0;

			if( (Flags & CronTabOptions.OSDInform) != CronTabOptions.None )
			{
				ctx.Daemon.PushProgression(ctx.ProgressTraitment, FormatString.Style(Libelle), progression);
				return;
			}
			if( (Flags & CronTabOptions.OSDInformProfil) != CronTabOptions.None )
				ctx.Daemon.PushProgression(ctx.ProgressTraitment, FormatString.Style(Libelle), NoProfil, progression);
		}

		/// <summary>
		/// Resolves the plugin, then creates its CallEntry type through its parameterless
		/// constructor; the type must derive from CronTache or ArgumentException is raised. The
		/// entry name is stored in the field, so the plugin cache stays empty until PluginInfos is
		/// first read.
		/// </summary>
		public static CronTache CreateFromOperation( string PluginEntryName )
		{
			PluginCronTache infos = PluginManager.DefaultManager.SearchCronTaskByEntryName(PluginEntryName);
			if( infos is null == true )
				throw new ArgumentException(LoadResources.LoadPack.StringFormat("Le plugin «{0}» pour la tâche CRON souhaitée est introuvable !", PluginEntryName));

			CronTache result = Activator.CreateInstance(infos.CallEntry) as CronTache;
			if( result == null )
				throw new ArgumentException(LoadResources.LoadPack.StringFormat("Le plugin de la tâche cron «{0}» n'est pas correct ou n'a pas été trouvé !", infos.Name));

			result._PluginEntryName = PluginEntryName;
			return result;
		}

		/// <summary>
		/// Failures of the rights check, the lateness guard and the subclass's work are captured in
		/// the result message rather than thrown. The task row and the report follow. Exceptions
		/// from sending the report still propagate, and NextExecution is refreshed in every case.
		/// Returns the message the task or its error produced.
		/// </summary>
		public String   Run( ContexteReplicateur ctx, string ServiceName )
		{
			CronTacheRunOutArgs outArgs = new CronTacheRunOutArgs();
			DateTime startAt            = DateTime.Now;
			try
			{
				#region gestion progression

				// Relays the general progress of the shared context to SetProgression; it is
				// removed in the finally below so handlers do not pile up on the context across
				// runs.
				ProgressStats.ChangeGeneralProgressionEventHandler changeProgressEvent = delegate(ProgressStats stat, int perc)
				{
					SetProgression(ctx, perc);
				};

				ctx.ProgressTraitment.Stats.ClearSteps();
				ctx.ProgressTraitment.Stats.ChangeGeneralProgression += changeProgressEvent;
				try
				{
					SetProgression(ctx, 0);
					// A refused right becomes an error message in outArgs, not an exception from
					// this method.
					if( CanExecute(ctx) == false )
						throw new UEG_Exception( 33554581 );
					// The lateness guard applies only with DoNotIfInLate, and compares now with
					// the NextExecution held before this run.
					if( (Flags & CronTabOptions.DoNotIfInLate) == CronTabOptions.None || InLate == false )
					{
						Run(ctx, outArgs);
					}
					else
						throw new Exception( LoadResources.LoadPack.Translate("Exécution de la tâche annulée car elle a plus d'une heure de retard sur l'horaire prévu"));
				}
				catch(Exception err )
				{
					outArgs.IsError = true;
					// ToString includes the stack trace and inner exceptions, which then appear in
					// the report.
					outArgs.Message = err.ToString();
				}
				finally
				{
					try
					{
						SetProgression(ctx, 100);
					}
					finally
					{
						ctx.ProgressTraitment.Stats.ChangeGeneralProgression -= changeProgressEvent;
					}
				}
				#endregion

				DateTime endAt = DateTime.Now;
				// Tasks never saved (empty NoTache) have no row to update, so storing the
				// execution times is skipped.
				if( NoTache != "" )
					try
					{
						// mise à jour de la prochaine execution de la tache
						LastExecution                  = DateTime.Now;
						DateTime next_execution        = GetNextExecution( LastExecution );

						Operation    ope                 = new Operation();
						Instruction  instruction         = null;
						// A year after 2000 means a real next run. For the no-run date,
						// DeleteAfterExecution removes the row; otherwise that date itself is
						// stored as the next execution.
						if( next_execution.Year > 2000 )
						{
							instruction                  = new InstructionUpdate("crontab", new Field[] { new Field("lastexecution", StringSQL.FormatSQLUDateTime(LastExecution)), new Field("nextexecution", StringSQL.FormatSQLUDateTime(next_execution)) }, NoTache);
							instruction.Erreur           = false;
							instruction.DNRAM            = true;
						}
						else if( (Flags & CronTabOptions.DeleteAfterExecution) != CronTabOptions.None )
						{
							instruction          = new InstructionDelete("crontab", NoTache);
							instruction.Erreur   = false;
						}
						else // tache désactivée, pour jamais
						{
							instruction                  = new InstructionUpdate("crontab", new Field[] { new Field("lastexecution", StringSQL.FormatSQLUDateTime(LastExecution)), new Field("nextexecution", StringSQL.FormatSQLUDateTime(next_execution)) }, NoTache);
							instruction.Erreur           = false;
							instruction.DNRAM            = true;
						}
						
						ope.Instructions.Add( instruction );
						ope.TraitementOperation(ctx);
					}
					catch(Exception err )
					{
						// A failure here marks the run as failed and replaces the task's own
						// message, which is also logged.
						outArgs.IsError = true;
						outArgs.Message = LoadResources.LoadPack.Translate("Erreur à la sauvegarde de la prochaine éxécution de la tâche !") + "\n\n" + err.ToString();
						ctx.Logs.Error(err, "Erreur à la sauvegarde de la prochaine éxécution de la tâche !");
					}

				// With the default flags a successful run sends no mail; without SendOnlyWhenError
				// every run is reported, provided SendReportTo is not empty.
				if( SendReportTo != null && SendReportTo != "" && ( (Flags & CronTabOptions.SendOnlyWhenError) == CronTabOptions.None || outArgs.IsError ) )
				{
					StringBuilder report = new StringBuilder();
					report.AppendLine("<p class=\"salutations\">");
					report.AppendLine(LoadResources.LoadPack.Translate("Bonjour,"));
					report.AppendLine("</p>");

					report.AppendLine("<p>");
					report.AppendLine(LoadResources.LoadPack.Translate("Vous recevez ce message pour vous prévenir que conformément à votre demande,"));
					report.AppendLine(LoadResources.LoadPack.StringFormat("la tâche «{0}» a été exécutée sur {1}. ", Libelle, ServiceName));
					report.AppendLine("</p>");
					
					if( outArgs.Message != "" )
					{
						report.AppendLine("<p>");
						if( outArgs.IsError )
							report.AppendLine(LoadResources.LoadPack.Translate("La tâche a renvoyé les erreurs suivantes :"));
						else
							report.AppendLine(LoadResources.LoadPack.Translate("La tâche a renvoyé les informations suivantes :"));
						report.AppendLine("</p>");
						report.AppendLine("<code>");
						// Line breaks of the message become <br/> so a multi-line error stays
						// readable in the HTML body.
						report.AppendLine(outArgs.Message.Replace("\n", "<br/>"));
						report.AppendLine("</code>");
					}
					else
					{
						report.AppendLine("<p>");
						report.AppendLine(LoadResources.LoadPack.Translate("La tâche n'a pas renvoyé d'information, ce qui signifie le plus souvent qu'elle s'est terminée sans erreur."));
						report.AppendLine("</p>");
					}
					report.AppendLine();
					
					// The next run shown is computed from now, and both the next run and the
					// duration are omitted when the task has no further run.
					DateTime next =  GetNextExecution(DateTime.Now);
					if(next.Year > 2000)
					{
						report.AppendLine("<p class=\"notes\">");
						report.AppendLine(LoadResources.LoadPack.StringFormat("Pour information, cette tâche a été planifiée pour s'exécuter de nouveau le {0} à {1}, heure locale du service.", next.ToLongDateString(), next.ToShortTimeString()));
						report.AppendLine("</p>");
					
						// endAt was taken before the database update, so the duration covers the
						// progress wrapping and the task body only.
						TimeSpan span = endAt - startAt;
						report.AppendLine("<p class=\"notes\">");
						report.AppendLine(LoadResources.LoadPack.StringFormat("La tâche a été effectuée en {0}.", LoadResources.LoadPack.FormatDuration(span)));
						report.AppendLine("</p>");
					}
					
					report.AppendLine();
					report.AppendLine("<div class=\"sign\"><p class=\"name\">");
					report.AppendLine(LoadResources.LoadPack.Translate("Le planificateur de tâches."));
					report.AppendLine("</p>");
					report.AppendLine("</div>");

					UMessage message = new UMessage();
					message.AddRecipients(SendReportTo);
					message.BigBody = report.ToString();
					message.Subject = LoadResources.LoadPack.StringFormat("Tâche «{0}» finie !",  Libelle );

					// Attachments are those the subclass added to OutArgs during its Run.
					if( outArgs.Attachments != null )
					foreach(UMessageAttachment attach in outArgs.Attachments)
						message.AddAttachment(attach, "", UMessageAttachmentZipMethod.Auto, null);
					message.Send(ctx, null);
				}
			}
			finally
			{
				// NextExecution advances even when saving or reporting failed. Example: at
				// 10:05:30 the start point is 10:06, and GetNextExecution adds its own minute, so
				// the earliest candidate is 10:07.
				DateTime now  = DateTime.Now;
				NextExecution = GetNextExecution(new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddMinutes(1));
			}
			
			return outArgs.Message;
		}

		/// <summary>
		/// Hook for the actual work: the base does nothing. Anything thrown here is caught by the
		/// public Run and reported as an error.
		/// </summary>
		protected   virtual void     Run( ContexteReplicateur ctx, CronTacheRunOutArgs OutArgs ){}


		#region Gestion des droits
		/// <summary>
		/// Delegates to the plugin's Control with the daemon licence and the context rights.
		/// PluginInfos throws when the plugin cannot be resolved, which the public Run then records
		/// as an error.
		/// </summary>
		protected virtual bool CanExecute(ContexteReplicateur ctx)
		{
			if( PluginInfos is null == true )
				return true;

			if( PluginInfos.Control(ctx.Daemon.Licence, ctx.Rights) == false )
				return false;

			return true;
		}
		#endregion

		/// <summary>
		/// Writes the whole task, with the label lowercased. The next execution is computed from
		/// now and the last execution is set to now in the row, though the LastExecution field is
		/// left unchanged. An empty NoTache produces an insert, otherwise an update keyed by
		/// NoTache.
		/// </summary>
		public Instruction InstructionSave()
		{
			Field[] values = new Field[] {
				new Field("no_profil", NoProfil),
				new Field("no_rep_replicateur", NoReplicateur),
				new Field("libelle", Libelle.ToLower() ),
				new Field("minutes", PutBloc(_Minutes)),
				new Field("heures", PutBloc(_Heures)),
				new Field("jom", PutBloc(_Jours)),
				new Field("mois", PutBloc(_Mois)),
				new Field("annee", PutBloc(_Annee)),
				new Field("jos", PutBloc(_JdS)),
				new Field("operation", _PluginEntryName ),
				new RefXMLField("args", Config ),
				new Field("options", Convert.ToString((int)Flags) ),
				new Field("send_report_to", SendReportTo),
				new Field("nextexecution",  StringSQL.FormatSQLUDateTime(GetNextExecution(DateTime.Now)) ),
				new Field("lastexecution", StringSQL.FormatSQLUDateTime(DateTime.Now) )
			};
			
			if( NoTache == "" )
				return new InstructionInsert("crontab", values);
			else
				return new InstructionUpdate("crontab", values, NoTache);
		}
		/// <summary>
		/// Applies the static overload to this task's number.
		/// </summary>
		public Instruction InstructionDelete(string Quarantaine)
		{
			return InstructionDelete(NoTache, Quarantaine);
		}
		/// <summary>
		/// Always requests the QuarantaineA type for this task's row.
		/// </summary>
		public  Instruction InstructionDelete()
		{
			TypeQuarantaine typeQuarantaine  = TypeQuarantaine.QuarantaineA;
			return new InstructionQuarantaine("crontab", NoTache, typeQuarantaine);
		}

		/// <summary>
		/// Only the exact value "0" selects QuarantaineA; any other string, empty included, selects
		/// RaZQuarantaine.
		/// </summary>
		public static Instruction InstructionDelete(string numero, string Quarantaine)
		{
			TypeQuarantaine typeQuarantaine   = TypeQuarantaine.QuarantaineA;
			if( Quarantaine != "0" )
				typeQuarantaine = TypeQuarantaine.RaZQuarantaine;

			return new InstructionQuarantaine("crontab", numero, typeQuarantaine);
		}
	}
}
