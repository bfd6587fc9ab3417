using System;

namespace TemplateObjet.ParamsControl.TypeParametre
{
    /// <summary>
    /// Names the resource assembly that supplies an icon theme.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IconPackDllAttribute : Attribute
    {
        public string DllName { get; private set; }

        public IconPackDllAttribute(string dllName)
        {
            DllName = dllName;
        }
    }
}
