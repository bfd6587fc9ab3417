using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections;

namespace TemplateObjet
{
    /// <summary>
    /// Cloning and comparison that take a Hashtable to track instances already visited during a
    /// deep walk.
    /// </summary>
    public interface IAutoObject : ICloneable, IComparable
    {
        /// <summary>
        /// Utilisé pour permettre une copie profonde en triant par instance.
        /// </summary>
        Object Clone(Hashtable Analyse);
        /// <summary>
        /// Utilisé pour permettre une copie profonde en trant par instance.
        /// </summary>
        Int32 CompareTo(Hashtable Analyse, object obj);        
    }
}
