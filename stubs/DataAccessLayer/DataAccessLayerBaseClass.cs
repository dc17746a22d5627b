// Stands in for DataAccessLayer.DataAccessLayerBaseClass of the DataAccessLayer library, which is not
// available here: the members through which the tools read and write the project database.
using System.Data;

namespace DataAccessLayer
{
    /// <summary>
    /// Runs SQL against the project database. The overloads with parameters take SQL with '?'
    /// placeholders, bound to the values in order.
    /// </summary>
    public abstract class DataAccessLayerBaseClass
    {
        /// <summary>
        /// Runs a query; its result is the DataSet's table "Table", with columns typed as declared.
        /// </summary>
        public DataSet ExecuteDataSet(string sql)
        {
            return ExecuteDataSet(sql, new object[0]);
        }

        public abstract DataSet ExecuteDataSet(string sql, params object[] parameters);

        /// <summary>
        /// Runs a statement and returns the first column of its first row, or null.
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            return ExecuteScalar(sql, new object[0]);
        }

        public abstract object ExecuteScalar(string sql, params object[] parameters);

        /// <summary>
        /// Runs an INSERT, UPDATE or DELETE and returns the number of rows it changed.
        /// </summary>
        public abstract int ExecuteQuery(string sql, params object[] parameters);

        /// <summary>
        /// Lists the tables of the database, one row each, with the table name in column 2
        /// (TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, TABLE_TYPE).
        /// </summary>
        public abstract DataTable GetTables();

        /// <summary>
        /// Begins a transaction. Calls may nest; the work is committed by the outermost
        /// CommitTransaction.
        /// </summary>
        public abstract void BeginTransaction();

        public abstract void CommitTransaction();

        /// <summary>
        /// Undoes the open transaction, however deeply it is nested.
        /// </summary>
        public abstract void RollbackTransaction();
    }
}
