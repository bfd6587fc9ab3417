// Stand-in for the plug-in host (PlugIns): finds the entry type of a plug-in by its entry name
// "Plugin|Full.Type.Name" among the loaded assemblies. Plug-in licences are checked by the host
// against a validated licence; none exists here, so Control always refuses.
using System;
using System.Linq;

namespace PlugIns
{
    /// <summary>
    /// An entry of a plug-in: the type the host creates.
    /// </summary>
    public class PluginEntry
    {
        public string Name { get; internal set; }
        public Type CallEntry { get; internal set; }
    }

    /// <summary>
    /// Scheduled task entry of a plug-in.
    /// </summary>
    public class PluginCronTache : PluginEntry
    {
        /// <summary>
        /// True when the licence includes the plug-in and the rights allow it: the licence here is
        /// never validated, so this refuses.
        /// </summary>
        public bool Control(IOLicence.IOLicence licence, IOLicence.DefinitionsRights rights)
        {
            return false;
        }
    }

    public class PluginManager
    {
        public static PluginManager DefaultManager { get; } = new PluginManager();

        /// <summary>
        /// The task entry "Plugin|Full.Type.Name"; null when no loaded type has that name.
        /// </summary>
        public PluginCronTache SearchCronTaskByEntryName(string entryName)
        {
            string[] parts = (entryName ?? "").Split('|');
            if (parts.Length != 2) return null;
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(parts[1], false))
                .FirstOrDefault(t => t != null);
            return type == null ? null : new PluginCronTache { Name = parts[0], CallEntry = type };
        }
    }
}
