// Stand-in for the outside library RepGestionSQL: runs SQL on a connection (or one borrowed from a
// pool) and hands the reader to its handlers.
using System;
using System.Data;
using TemplateObjet;

namespace RepGestionSQL
{
    /// <summary>
    /// A pool of database connections.
    /// </summary>
    public interface ISqlPool
    {
        IDbConnection GetConnection(ProgressTraitment traitment);
        void Delock(IDbConnection connection);
    }

    public class SQLReaderResult
    {
        public IDataReader DataReader { get; private set; }

        public SQLReaderResult(IDataReader reader)
        {
            DataReader = reader;
        }
    }

    /// <summary>
    /// Runs one SQL text and raises DatasTraitment once with its reader.
    /// </summary>
    public class SQLDirectReader
    {
        public delegate void DataTraitmentEventHandler(SQLDirectReader Reader, SQLReaderResult SqlDataResult);

        public delegate void RawTraitementEventHandler(SQLDirectReader Reader);

        public event DataTraitmentEventHandler DatasTraitment;

        /// <summary>
        /// Raised, for a reader built without SQL, with the reader itself.
        /// </summary>
        public event RawTraitementEventHandler RawTraitement;

        public object ContextReturnData { get; set; }

        private readonly IDbConnection _Connection;
        private readonly ISqlPool _Pool;
        private readonly string _Sql;
        private ProgressTraitment _Traitment;

        public SQLDirectReader(IDbConnection connection, string sql)
        {
            _Connection = connection;
            _Sql = sql;
        }

        public SQLDirectReader(ISqlPool pool, string sql)
        {
            _Pool = pool;
            _Sql = sql;
        }

        public SQLDirectReader(ISqlPool pool)
        {
            _Pool = pool;
        }

        public SQLDirectReader OnData(DataTraitmentEventHandler handler)
        {
            DatasTraitment += handler;
            return this;
        }

        /// <summary>
        /// Throws CancelException once the running work is cancelled.
        /// </summary>
        public void CancelCheck()
        {
            if (_Traitment != null) _Traitment.CancelCheck();
        }

        public void Execute(ProgressTraitment traitment)
        {
            _Traitment = traitment;
            if (_Sql == null)
            {
                RawTraitement?.Invoke(this);
                return;
            }
            IDbConnection connection = _Connection ?? _Pool.GetConnection(traitment);
            try
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = _Sql;
                    using (IDataReader reader = command.ExecuteReader())
                        DatasTraitment?.Invoke(this, new SQLReaderResult(reader));
                }
            }
            finally
            {
                if (_Connection == null) _Pool.Delock(connection);
            }
        }
    }
}
