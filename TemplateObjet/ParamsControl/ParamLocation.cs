/*
 * Declares two location enums whose shared names hold the same values 0 to 4; ParamLocation adds
 * AllParam at -1 and RemoteConfig at 5.
 */
namespace TemplateObjet.ParamsControl
{
    public enum ELocation { CurrentProfil, CurrentProfilForThisSite, CurrentMachine, CurrentSite, CurrentBase }

    public enum ParamLocation
    {
        AllParam = -1,
        CurrentProfil,
        CurrentProfilForThisSite,
        CurrentMachine,
        CurrentSite,
        CurrentBase,
        RemoteConfig
    }
}
