using System.Collections.Generic;
using System.IO;

namespace NetworkLayer.Utilitaires
{
    // On essaye de supprimer les fichiers pendants au cas ou le programme s'arrete.
    // c'est plus propre, mais pas nécéssaire.
    public class ResumeTransfertCapability
    {
        private readonly Dictionary<string, string> _ResumeList = new Dictionary<string, string>() ;

        /// <summary>
        /// Register a new job with a filename
        /// </summary>
        /// <param name="JobName">Jobname</param>
        /// <param name="Filename">Complete filename with path</param>
        public void RegisterJob(string JobName, string Filename)
        {
            lock (_ResumeList)
            {
                if (_ResumeList.ContainsKey(JobName))
                {
                    // On supprime l'existant
                    try
                    {
                        // Registering the same job again deletes the previous file before
                        // replacing the entry. Delete errors are ignored.
                        File.Delete(_ResumeList[JobName]);
                    }
                    catch  { }
                    _ResumeList[JobName] = Filename;
                }
                else
                    _ResumeList.Add(JobName, Filename);
            }
        }

        /// <summary>
        /// Get the last registered job file
        /// </summary>
        /// <param name="JobName">jobname</param>
        /// <returns>complete path</returns>
        public string GetCurrentJob(string JobName)
        {
            lock (_ResumeList)
            {
                if (_ResumeList.ContainsKey(JobName))
                {
                    var current_file = _ResumeList[JobName];
                    // Returns an empty string when the job is unknown or when its file no longer
                    // exists on disk.
                    if (File.Exists(current_file))
                        return current_file;
                }
                return "";
            }
        }

        /// <summary>
        /// Unregister a job and delete the file
        /// </summary>
        /// <param name="JobName">jobname</param>
        public void UnregisterJob(string JobName)
        {
            lock (_ResumeList)
            {
                if (_ResumeList.ContainsKey(JobName))
                {
                    // On supprime l'existant
                    try
                    {
                        File.Delete(_ResumeList[JobName]);
                    }
                    catch { }
                    _ResumeList.Remove(JobName);
                }
            }
        }

        /// <summary>
        /// Cleanup of remaining temp file
        /// </summary>
        public void Clean()
        {
            lock (_ResumeList)
            {
                foreach (var file in _ResumeList)
                {
                    try
                    {
                        // Entries are kept after deletion, so Clean can be called more than once.
                        File.Delete(file.Value);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Runs on the finalizer thread at an unknown time, which is why Clean takes a lock.
        /// </summary>
        ~ResumeTransfertCapability()
        {
            Clean();
        }
    }
}
