/*
 * Snapshots host statistics. Collect builds an instance by taking the OS and runtime versions,
 * process working set, machine name and uptime from Environment and Process. Physical memory comes
 * from WMI or /proc/meminfo, and swap and disk figures come from performance counters named by
 * French category strings. Each counter read sits in its own empty catch, so an unavailable
 * counter leaves its field at 0 while the others still fill in. ProcSerial and PhysicalMemory are
 * also computed on first get while still empty or zero, which covers instances built with the
 * plain constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;


namespace TemplateObjet
{
	/// <summary>
	/// Collecteur d'informations sur l'etat du systeme.
	/// </summary>
	public class SystemInformations
	{
		private string _sMachineName = "";
		/// <summary>
		/// An empty string means not yet read; when WMI yields nothing it stays empty, so the query
		/// runs again on the next get.
		/// </summary>
		private string _ProcSerial = "";
		/// <summary>
		/// Percentage from the page-file usage counter, 0 when that counter cannot be read.
		/// </summary>
		private float _lSwapUsedMemory;
		private int _PhysicalMemory;
		private long _lAllocatedRensarenMemory;
		/// <summary>
		/// Estimated total size in megabytes across logical disks, derived in Collect from the free
		/// space and free percentage.
		/// </summary>
		private long _lDisksSize;
		/// <summary>
		/// Free megabytes on the drive of the current directory; _lTmpDiskSpace holds the same for
		/// the temp path.
		/// </summary>
		private long _lAppDiskSpace;
		private long _lTmpDiskSpace;
		private OperatingSystem _OSVersion;
		private Version _FrameworkVersion;
		private TimeSpan _tsDuration;

		public TimeSpan tsDuration
		{
			get
			{
				return this._tsDuration;
			}
		}

		public string sMachineName
		{
			get
			{
				return this._sMachineName;
			}
		}

		public string ProcSerial
		{
			get
			{
				if (this._ProcSerial == "")
				{
					this._ProcSerial = TemplateObjet.SystemInformations.GetPSN();
				}
				return this._ProcSerial;
			}
		}

		public Version FrameworkVersion
		{
			get
			{
				return this._FrameworkVersion;
			}
		}

		public OperatingSystem OSVersion
		{
			get
			{
				return this._OSVersion;
			}
		}

		public long lAllocatedRensarenMemory
		{
			get
			{
				return this._lAllocatedRensarenMemory;
			}
		}

		public float lSwapUsedMemory
		{
			get
			{
				return this._lSwapUsedMemory;
			}
		}

		public int PhysicalMemory
		{
			get
			{
				// Zero means not yet measured; on Windows a machine whose two WMI queries both
				// report no memory yields 0 again, so the query repeats on each get.
				if (this._PhysicalMemory == 0)
				{
					this._PhysicalMemory = TemplateObjet.SystemInformations.GetPhysicalMemory();
				}
				return this._PhysicalMemory;
			}
		}

		public long lDisksSize
		{
			get
			{
				return this._lDisksSize;
			}
		}

		public long lAppDiskSpace
		{
			get
			{
				return this._lAppDiskSpace;
			}
		}

		public long lTmpDiskSpace
		{
			get
			{
				return this._lTmpDiskSpace;
			}
		}

		public SystemInformations()
		{
		}

		/// <summary>
		/// Returns the ProcessorID of the first processor WMI reports, or an empty string on Unix
		/// or when none is returned; the query timeout is one minute.
		/// </summary>
		private static string GetPSN()
		{
			if (Environment.OSVersion.Platform != PlatformID.Unix)
			{
				ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
				searcher.Options.Timeout = new TimeSpan(0, 1, 0);
				foreach (ManagementObject processor in searcher.Get())
				{
					return Convert.ToString(processor["ProcessorID"]);
				}
			}
			return "";
		}

		/// <summary>
		/// Returns physical memory in megabytes. On Windows it sums module capacities from
		/// Win32_PhysicalMemory and falls back to Win32_ComputerSystem's total when that sum is 0.
		/// On Unix it reads the MemTotal line of /proc/meminfo and divides by 1024.
		/// </summary>
		private static int GetPhysicalMemory()
		{
			int physicalMemory;
			if (Environment.OSVersion.Platform != PlatformID.Unix)
			{
				ulong capacity = 0;
				ManagementObjectSearcher memorySearcher = new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory");
				memorySearcher.Options.Timeout = new TimeSpan(0, 1, 0);
				foreach (ManagementObject memory in memorySearcher.Get())
				{
					// Capacity is a uint64 WMI property, hence the ulong unboxing.
					capacity += (ulong)memory["Capacity"];
				}
				// capacity is unsigned, so this test only catches exactly 0.
				if (capacity <= 0)
				{
					ManagementObjectSearcher systemSearcher = new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
					systemSearcher.Options.Timeout = new TimeSpan(0, 1, 0);
					foreach (ManagementObject computerSystem in systemSearcher.Get())
					{
						capacity += (ulong)computerSystem["TotalPhysicalMemory"];
					}
				}
				// Bytes to megabytes: 8589934592 bytes divided by 1048576 gives 8192.
				physicalMemory = Convert.ToInt32(capacity / 1048576);
			}
			else
			{
				using (StreamReader streamReader = new StreamReader("/proc/meminfo"))
				{
					try
					{
						Regex regex = new Regex("MemTotal:([ ]+)(?<mem>[0-9]+) kB", RegexOptions.IgnoreCase);
						while (!streamReader.EndOfStream)
						{
							string line = streamReader.ReadLine();
							foreach (Match match in regex.Matches(line))
							{
								// Example: "MemTotal:  16777216 kB" gives 16777216 / 1024 = 16384
								// MB; the first matching line ends the search.
								return Convert.ToInt32(Convert.ToInt64(match.Groups["mem"].Value) / 1024);
							}
						}
						// When no MemTotal line is found, the result falls back to int.MaxValue
						// rather than 0.
						physicalMemory = int.MaxValue;
					}
					finally
					{
						streamReader.Close();
					}
				}
			}
			return physicalMemory;
		}

		/// <summary>
		/// Récupere les informations systèmes.
		/// </summary>
		/// <seealso cref="System.Environment"/>
		/// <seealso cref="System.Diagnostics.PerformanceCounter"/>
		/// <seealso cref="System.Diagnostics.PerformanceCounter.NextValue()"/>
		/// <returns>
		/// Instance de <see cref="SystemInformations"/> avec les valeurs courantes.
		/// </returns>
		public static TemplateObjet.SystemInformations Collect()
		{
			PerformanceCounter performanceCounter = null;
			TemplateObjet.SystemInformations collector = new TemplateObjet.SystemInformations()
			{
				_OSVersion = Environment.OSVersion,
				_FrameworkVersion = Environment.Version,
				_lAllocatedRensarenMemory = Process.GetCurrentProcess().WorkingSet64
			};
			try
			{
				// Category, counter and instance names are the French localized ones; where they
				// do not exist the read fails and the empty catch leaves the field at 0.
				performanceCounter = new PerformanceCounter("Fichier d'échange", "Pourcentage d'utilisation", "_Total", true);
				collector._lSwapUsedMemory = performanceCounter.NextValue();
			}
			catch
			{
			}
			collector._PhysicalMemory = TemplateObjet.SystemInformations.GetPhysicalMemory();
			try
			{
				performanceCounter = new PerformanceCounter("Disque logique", "Méga-octets libres", "_Total", true);
				long freeMegabytes = (long)performanceCounter.NextValue();
				performanceCounter = new PerformanceCounter("Disque logique", "% Espace libre", "_Total", true);
				float freePercent = performanceCounter.NextValue();
				// A 0% free reading would divide by zero, so the total is set to 0 instead.
				if (freePercent == 0f)
				{
					collector._lDisksSize = 0;
				}
				else
				{
					// Total = free MB * 100 / free percent; for example, 50000 MB free at 25%
					// gives 200000 MB.
					collector._lDisksSize = (long)(100 * freeMegabytes / freePercent);
				}
			}
			catch
			{
			}
			try
			{
				// Substring(0, 2) takes the drive prefix, such as "C:", as the counter instance; a
				// failure here leaves the field at 0.
				performanceCounter = new PerformanceCounter("Disque logique", "Méga-octets libres", Environment.CurrentDirectory.Substring(0, 2), true);
				collector._lAppDiskSpace = (long)performanceCounter.NextValue();
			}
			catch
			{
			}
			try
			{
				performanceCounter = new PerformanceCounter("Disque logique", "Méga-octets libres", Path.GetTempPath().Substring(0, 2), true);
				collector._lTmpDiskSpace = (long)performanceCounter.NextValue();
			}
			catch
			{
			}
			collector._sMachineName = Environment.MachineName;
			// Uptime: the milliseconds since system start from Environment.TickCount become the
			// TimeSpan.
			collector._tsDuration = new TimeSpan(0, 0, 0, 0, Environment.TickCount);
			return collector;
		}
	}
}
