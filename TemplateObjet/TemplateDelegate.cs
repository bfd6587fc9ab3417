/*
 * Declares void delegates taking one to three typed arguments, plus a params-array form taking any
 * number of same-typed arguments.
 */
namespace TemplateObjet
{
    public delegate void TemplateDelegateP<TClass>(params TClass[] Parametre);
    public delegate void TemplateDelegate<TClass>(TClass Parametre);
    public delegate void TemplateDelegate<TClass1, TClass2>(TClass1 Parametre1, TClass2 Parametre2);
    public delegate void TemplateDelegate<TClass1, TClass2, TClass3>(TClass1 Parametre1, TClass2 Parametre2, TClass3 Parametre3);
}
