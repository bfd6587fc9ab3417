/*
 * Declares a named XML resource and an XML reader exposing an error message.
 */
using System;

namespace TemplateObjet.SerializableRessouces
{
    public interface IRessourceXML
    {
        String Name { get; }
    }

    public interface ILecteurXML
    {
        String MessageErr { get; }
    }
}
