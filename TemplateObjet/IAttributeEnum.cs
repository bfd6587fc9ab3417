/*
 * Declares a contract exposing one read-only Tag object value.
 */
using System.Xml.Serialization;

namespace TemplateObjet
{
    public interface IAttributeEnum
    {
        object Tag { get; }
    }   
}
