// Stand-in for the outside libraries RepCommon and RepMetier: the queued work of the replicator and
// the table-mapping types (plain: they only hold what their users set).
using System;
using System.Collections.Generic;
using NetworkLayer.Comm;
using TemplateObjet;

namespace RepCommon
{
    /// <summary>
    /// Deferred work of the replicator, stored as XML in its queue.
    /// </summary>
    public class RepQueuedWork : SerializableXml<RepQueuedWork>
    {
        /// <summary>
        /// Called when the work is queued; false means it is not kept.
        /// </summary>
        public virtual bool OnEnqueue(ProgressTraitment traitment, VNWDaemon daemon)
        {
            return true;
        }

        /// <summary>
        /// Runs the work once it is due.
        /// </summary>
        public virtual void Run(ProgressTraitment traitment, VNWDaemon daemon)
        {
        }

        public virtual string GetWorkTitle()
        {
            return GetType().Name;
        }
    }

    public enum TypeRW { Select, Read }

    public enum TypeInsWrite { Direct, Batch }

    /// <summary>
    /// How the columns of a row are read and written.
    /// </summary>
    public class Comportement
    {
        public void ForceAll(TypeRW rw)
        {
        }

        public void Force(TypeRW rw, params string[] columns)
        {
        }
    }

    /// <summary>
    /// A row of a mapped table.
    /// </summary>
    public class TClassTable
    {
        public readonly Comportement Comportement = new Comportement();
        public readonly TRefTable Table;
        private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

        public TClassTable(TClassTable parent, TRefTable table)
        {
            Table = table;
        }

        public object this[string column]
        {
            set { _Values[column] = value; }
        }
    }

    public class EventArgsAddNewClassTable : EventArgs
    {
        public TClassTable ClassTable;
        public object Champs;
    }

    /// <summary>
    /// Mapping of a database table.
    /// </summary>
    public class TRefTable
    {
        public class EventArgsConstruction : EventArgs
        {
            public TClassTable Parent;
        }

        public readonly string TableName;
        public TypeInsWrite TypeInsWrite { get; set; }
        public event EventHandler<EventArgsConstruction> EvConstruction;
        public event EventHandler<EventArgsAddNewClassTable> EvAddNewClassTable;

        public TRefTable(string tableName)
        {
            TableName = tableName;
        }

    }
}

namespace RepMetier
{
    /// <summary>
    /// Mapping of the piece_jointe table.
    /// </summary>
    public class Ref_PieceJointe : RepCommon.TRefTable
    {
        public Ref_PieceJointe() : base("piece_jointe")
        {
        }
    }
}
