/*
 * Declares a two-valued parity calculation choice, Div or Multi.
 */
namespace TemplateObjet.API
{
    public enum CalculParite { Div, Multi }
}
