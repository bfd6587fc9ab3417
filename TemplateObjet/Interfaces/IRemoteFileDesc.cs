/*
 * Declares collecting the list of dependency UID strings an object refers to.
 */
using System;
using System.Collections.Generic;

namespace TemplateObjet.Interfaces
{
    public interface IRemoteFileDesc
    {
        List<String> CollectDependencyUID();
    }
}
