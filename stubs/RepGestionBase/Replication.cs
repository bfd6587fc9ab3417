// Stand-in for the replication server library (RepGestionBase.Replication): replication
// instructions and the operation that applies them to the database in one transaction.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;

namespace RepGestionBase.Replication
{
    public enum eTypeInstruction { eTIInsertion, eTIUpDate, eTIDelete, eTIIfNotExist, eTIQuarantaine }

    public enum TypeQuarantaine { QuarantaineA, RaZQuarantaine }

    /// <summary>
    /// A column and its value (as text).
    /// </summary>
    public class Field
    {
        public string Column;
        public string Value;

        public Field()
        {
        }

        public Field(string column, string value)
        {
            Column = column;
            Value = value;
        }
    }

    /// <summary>
    /// A column holding XML, stored as text in the column itself.
    /// </summary>
    public class RefXMLField : Field
    {
        public RefXMLField()
        {
        }

        public RefXMLField(string column, string xml) : base(column, xml)
        {
        }
    }

    /// <summary>
    /// A named value of an instruction on a business object.
    /// </summary>
    public class Champ
    {
        public string Nom;
        public string Valeur;
    }

    public class ChampCollection : List<Champ>
    {
        public void Add(string nom, string valeur)
        {
            Add(new Champ { Nom = nom, Valeur = valeur });
        }

        /// <summary>
        /// The value named so; null when absent.
        /// </summary>
        public Champ this[string nom]
        {
            get { return this.FirstOrDefault(c => c.Nom == nom); }
        }
    }

    /// <summary>
    /// An instruction of replication: on a business object (TypeObjet and its LChamp values) or on
    /// a table row (Table, No, Fields).
    /// </summary>
    [XmlInclude(typeof(InstructionInsert)), XmlInclude(typeof(InstructionUpdate)), XmlInclude(typeof(InstructionDelete)), XmlInclude(typeof(InstructionQuarantaine))]
    public class Instruction
    {
        public eTypeInstruction TypeInstruction;
        public string TypeObjet = "";
        public string Code = "";
        public string TypeChamp = "";
        public ChampCollection LChamp = new ChampCollection();
        /// <summary>
        /// False: a failure of this instruction does not fail its operation.
        /// </summary>
        public bool Erreur = true;
        /// <summary>
        /// Not to be replicated to the other sites.
        /// </summary>
        public bool DNRAM;
        public string Table;
        public string No;
        public Field[] Fields = new Field[0];

        protected string Key { get { return "no_" + Table; } }

        /// <summary>
        /// Applies a table instruction on the connection given.
        /// </summary>
        public virtual void Apply(IDbConnection connection)
        {
            throw new NotSupportedException("Instruction " + TypeInstruction + " sur " + TypeObjet);
        }
    }

    public class InstructionInsert : Instruction
    {
        public InstructionInsert()
        {
        }

        /// <summary>
        /// New row of the table; its key no_table is the next number.
        /// </summary>
        public InstructionInsert(string table, Field[] values)
        {
            TypeInstruction = eTypeInstruction.eTIInsertion;
            Table = table;
            Fields = values;
        }

        public override void Apply(IDbConnection connection)
        {
            string columns = string.Concat(Fields.Select(f => ", " + f.Column));
            string values = string.Concat(Fields.Select((f, i) => ", @p" + i));
            ReplicationDaemon.Execute(connection, string.Format("INSERT INTO {0} ({1}{2}) VALUES ((SELECT CAST(IFNULL(MAX(CAST({1} AS INTEGER)), 0) + 1 AS TEXT) FROM {0}){3})", Table, Key, columns, values),
                Fields.Select(f => (object)f.Value).ToArray());
        }
    }

    public class InstructionUpdate : Instruction
    {
        public InstructionUpdate()
        {
        }

        public InstructionUpdate(string table, Field[] values, string no)
        {
            TypeInstruction = eTypeInstruction.eTIUpDate;
            Table = table;
            Fields = values;
            No = no;
        }

        public override void Apply(IDbConnection connection)
        {
            string set = string.Join(", ", Fields.Select((f, i) => f.Column + " = @p" + i));
            object[] values = Fields.Select(f => (object)f.Value).Concat(new object[] { No }).ToArray();
            if (ReplicationDaemon.Execute(connection, string.Format("UPDATE {0} SET {1} WHERE {2} = @p{3}", Table, set, Key, Fields.Length), values) == 0)
                throw new InvalidOperationException(string.Format("{0} {1} introuvable", Table, No));
        }
    }

    public class InstructionDelete : Instruction
    {
        public InstructionDelete()
        {
        }

        public InstructionDelete(string table, string no)
        {
            TypeInstruction = eTypeInstruction.eTIDelete;
            Table = table;
            No = no;
        }

        public override void Apply(IDbConnection connection)
        {
            ReplicationDaemon.Execute(connection, string.Format("DELETE FROM {0} WHERE {1} = @p0", Table, Key), No);
        }
    }

    /// <summary>
    /// Puts a row in quarantine (QuarantaineA) or takes it out (RaZQuarantaine).
    /// </summary>
    public class InstructionQuarantaine : Instruction
    {
        public TypeQuarantaine Quarantaine;

        public InstructionQuarantaine()
        {
        }

        public InstructionQuarantaine(string table, string no, TypeQuarantaine quarantaine)
        {
            TypeInstruction = eTypeInstruction.eTIQuarantaine;
            Table = table;
            No = no;
            Quarantaine = quarantaine;
        }

        public override void Apply(IDbConnection connection)
        {
            ReplicationDaemon.Execute(connection, string.Format("UPDATE {0} SET quarantaine = @p0 WHERE {1} = @p1", Table, Key), Quarantaine == TypeQuarantaine.QuarantaineA ? 1 : 0, No);
        }
    }

    public class Instructions : List<Instruction>
    {
        public void Add(Instructions instructions)
        {
            AddRange(instructions);
        }
    }

    /// <summary>
    /// Instructions applied together.
    /// </summary>
    public class Operation
    {
        public Instructions Instructions { get; } = new Instructions();

        /// <summary>
        /// Applies the instructions in one transaction; the failure of an instruction whose Erreur
        /// is set cancels all and is thrown, the others are logged.
        /// </summary>
        public void TraitementOperation(ContexteReplicateur ctx)
        {
            using (IDbTransaction transaction = ctx.SqlConnection.BeginTransaction())
            {
                foreach (Instruction instruction in Instructions)
                {
                    try
                    {
                        instruction.Apply(ctx.SqlConnection);
                    }
                    catch (Exception e)
                    {
                        if (instruction.Erreur) throw;
                        ctx.Logs.Warning(e);
                    }
                }
                transaction.Commit();
            }
        }
    }
}

namespace RepGestionBase.Replication
{
    public enum eRRReussite { reussite, echec }

    /// <summary>
    /// Message codes of the replicator's refusals.
    /// </summary>
    public enum eMessageErreur { JourFerme = 0x0100012C }

    /// <summary>
    /// Answer of the replicator to an instruction.
    /// </summary>
    public class RepMessage
    {
        public eRRReussite AnswerCode;
        public string StrErr = "";
    }
}
