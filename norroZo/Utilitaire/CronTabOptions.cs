using System;

namespace norroZo.Utilitaire
{
    /// <summary>
    /// Options of a scheduled task, stored as an int in crontab.options.
    /// </summary>
    [Flags]
    public enum CronTabOptions
    {
        None = 0,
        SendOnlyWhenError = 1,
        OSDInform = 2,
        OSDInformProfil = 4,
        SystemTask = 8,
        DoNotIfInLate = 16,
        DeleteAfterExecution = 32
    }
}
