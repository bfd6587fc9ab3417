// Stand-in for the plug-in host (PlugIns): finds the entry type of a plug-in by its entry name
// "Plugin|Full.Type.Name" among the loaded assemblies, and keeps the window add-ons that a host
// registers for each window name. Plug-in licences are checked by the host
// against a validated licence; none exists here, so Control always refuses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlugIns
{
    /// <summary>
    /// A loaded plug-in.
    /// </summary>
    public class Plugin
    {
        public string Name { get; internal set; }
        public PluginManager Manager { get; internal set; }
    }

    /// <summary>
    /// An entry of a plug-in: the type the host creates.
    /// </summary>
    public class PluginEntry
    {
        public string Name { get; internal set; }
        public Type CallEntry { get; internal set; }
        public Plugin ParentPlugin { get; internal set; }
    }

    /// <summary>
    /// An add-on of a window: an instance of CallEntry is created with the window.
    /// </summary>
    public class PluginWindowsAddon : PluginEntry
    {
        public PluginWindowsAddon(string name, Type callEntry)
        {
            Name = name;
            CallEntry = callEntry;
        }
    }

    /// <summary>
    /// An add-on page, inserted into the tab container named ContainerName of the window.
    /// </summary>
    public class PluginWindowsAddonTab : PluginWindowsAddon
    {
        public string ContainerName { get; private set; }

        public PluginWindowsAddonTab(string name, Type callEntry, string containerName) : base(name, callEntry)
        {
            ContainerName = containerName;
        }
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

        private readonly Dictionary<string, List<PluginEntry>> _WindowAddons = new Dictionary<string, List<PluginEntry>>();

        /// <summary>
        /// The host's part: declares an add-on of a plug-in for the window of that name.
        /// </summary>
        public void RegisterWindowAddon(string pluginName, string windowName, PluginWindowsAddon addon)
        {
            addon.ParentPlugin = new Plugin { Name = pluginName, Manager = this };
            lock (_WindowAddons)
            {
                if (!_WindowAddons.ContainsKey(windowName)) _WindowAddons[windowName] = new List<PluginEntry>();
                _WindowAddons[windowName].Add(addon);
            }
        }

        /// <summary>
        /// The add-ons declared for a window (none: an empty array).
        /// </summary>
        public PluginEntry[] GetAddonsForWindow(string windowName)
        {
            List<PluginEntry> addons;
            lock (_WindowAddons)
                return _WindowAddons.TryGetValue(windowName, out addons) ? addons.ToArray() : new PluginEntry[0];
        }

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
