/*
 * Checks, whenever an instance is created, that no two CSTRights members share a value, throwing
 * UEG_Exception otherwise.
 */
using System;
using System.Collections.Generic;
using logger;

namespace IOLicence
{
	public class ControlDroit
	{
		private bool _DroitOK = Control();

		private static bool Control()
		{
			Dictionary<CSTRights, bool> existing = new Dictionary<CSTRights, bool>();
			// Enum.GetValues yields one entry per member, so aliased values repeat here.
			foreach (CSTRights right in Enum.GetValues(typeof(CSTRights)))
			{
				if (existing.ContainsKey(right))
				{
					throw new UEG_Exception(0x100003E, new object[0]);
				}
				existing.Add(right, true);
			}
			return true;
		}
	}
}
