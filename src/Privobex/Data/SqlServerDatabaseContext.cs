using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using MySqlConnector;

namespace Privobex.Data
{
    /// <summary>
    /// Runs stored procedures by name. The database server here is MariaDB, reached through
    /// MySqlConnector; table-valued parameters travel as JSON text.
    /// </summary>
    public abstract class SqlServerDatabaseContext : IDisposable
    {
        private readonly bool keepConnection;
        private MySqlConnection connection;
        private MySqlTransaction transaction;

        /// <param name="keepConnection">True to open one connection on first use and keep it until
        /// the context is disposed; false to open and close a connection for each command.</param>
        protected SqlServerDatabaseContext(bool keepConnection)
        {
            this.keepConnection = keepConnection;
        }

        public virtual string UserName => null;

        protected virtual string GetConnectionString() => null;

        public StoredProcedureResult Execute(string procedureName, params GenericDbParameter[] arguments)
        {
            // With a kept connection, this is the shared instance, and it may already be open from
            // an earlier call or from BeginTransaction.
            var (conn, cmd) = this.CreateCommand(procedureName, arguments);
            try
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();
                // The reader stays open. The caller must dispose the result to get output values
                // and to release the command. A per-command connection passes to the result; a
                // kept connection is passed as null so the result never closes it.
                return new StoredProcedureResult(cmd.ExecuteReader(), cmd, arguments, this.keepConnection ? null : conn);
            }
            catch
            {
                // No result exists yet to own the command and connection, so they are released
                // here before rethrowing.
                this.Release(conn, cmd);
                throw;
            }
        }
        public async Task<StoredProcedureResult> ExecuteAsync(string procedureName, params GenericDbParameter[] arguments)
        {
            var (conn, cmd) = this.CreateCommand(procedureName, arguments);
            try
            {
                if (conn.State != ConnectionState.Open)
                    await conn.OpenAsync().ConfigureAwait(false);
                return new StoredProcedureResult(await cmd.ExecuteReaderAsync().ConfigureAwait(false), cmd, arguments, this.keepConnection ? null : conn);
            }
            catch
            {
                this.Release(conn, cmd);
                throw;
            }
        }

        public void ExecuteNonQuery(string procedureName, params GenericDbParameter[] arguments)
        {
            // Disposing at once drains every result set and copies the output values back into
            // arguments.
            using (this.Execute(procedureName, arguments))
            {
            }
        }
        public async Task ExecuteNonQueryAsync(string procedureName, params GenericDbParameter[] arguments)
        {
            using (await this.ExecuteAsync(procedureName, arguments).ConfigureAwait(false))
            {
            }
        }

        public T ExecuteRow<T>(string procedureName, params GenericDbParameter[] arguments) where T : new()
        {
            // Reads the whole first result set and keeps the first row. It gives default(T), which
            // is null for classes, when there are no rows.
            using (var result = this.Execute(procedureName, arguments))
                return StrongDataReader.Read<T>(result).FirstOrDefault();
        }
        public async Task<T> ExecuteRowAsync<T>(string procedureName, params GenericDbParameter[] arguments) where T : new()
        {
            using (var result = await this.ExecuteAsync(procedureName, arguments).ConfigureAwait(false))
                return (await StrongDataReader.ReadAllAsync<T>(result).ConfigureAwait(false)).FirstOrDefault();
        }

        public IEnumerable<T> EnumerateTable<T>(string procedureName, params GenericDbParameter[] arguments) where T : new()
        {
            // Read fills a List before the result is disposed, so the returned sequence can be
            // used after the reader is closed.
            using (var result = this.Execute(procedureName, arguments))
                return StrongDataReader.Read<T>(result);
        }
        public async Task<IList<T>> ExecuteTableAsync<T>(string procedureName, params GenericDbParameter[] arguments) where T : new()
        {
            using (var result = await this.ExecuteAsync(procedureName, arguments).ConfigureAwait(false))
                return await StrongDataReader.ReadAllAsync<T>(result).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the procedure and returns the value of the output parameter at the first given
        /// index.
        /// </summary>
        public T ExecuteScalar<T>(string procedureName, GenericDbParameter[] arguments, params int[] outputIndexes) => this.ExecuteScalar<T>(procedureName, arguments, outputIndexes[0]);
        public T ExecuteScalar<T>(string procedureName, GenericDbParameter[] arguments, int outputParameterIndex)
        {
            this.ExecuteNonQuery(procedureName, arguments);
            // By now ExecuteNonQuery has copied the output values back. A null or DBNull value
            // becomes default(T).
            return StrongDataReader.ConvertValue<T>(arguments[outputParameterIndex].Value);
        }
        /// <summary>
        /// Only the first index is used. An empty outputIndexes array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Task<T> ExecuteScalarAsync<T>(string procedureName, GenericDbParameter[] arguments, params int[] outputIndexes) => this.ExecuteScalarAsync<T>(procedureName, arguments, outputIndexes[0]);
        public async Task<T> ExecuteScalarAsync<T>(string procedureName, GenericDbParameter[] arguments, int outputParameterIndex)
        {
            await this.ExecuteNonQueryAsync(procedureName, arguments).ConfigureAwait(false);
            return StrongDataReader.ConvertValue<T>(arguments[outputParameterIndex].Value);
        }

        /// <summary>
        /// Runs the following commands in one transaction on the kept connection until
        /// <see cref="CommitTransaction"/>; disposing the context first rolls it back.
        /// </summary>
        public void BeginTransaction()
        {
            // A transaction is bound to one connection, and per-command connections are closed
            // after each call.
            if (!this.keepConnection)
                throw new InvalidOperationException("A transaction needs a context that keeps its connection.");
            var conn = this.connection ??= new MySqlConnection(this.GetConnectionString());
            if (conn.State != ConnectionState.Open)
                conn.Open();
            // From here CreateCommand enlists every command in this transaction.
            this.transaction = conn.BeginTransaction();
        }
        public void CommitTransaction()
        {
            (this.transaction ?? throw new InvalidOperationException("No transaction has been started.")).Commit();
            // Clearing the field makes later commands run without a transaction and keeps Dispose
            // from touching the committed one.
            this.transaction.Dispose();
            this.transaction = null;
        }

        public void Dispose()
        {
            // The transaction is disposed before the connection it belongs to.
            this.transaction?.Dispose();
            this.transaction = null;
            this.connection?.Dispose();
            this.connection = null;
        }

        private (MySqlConnection, MySqlCommand) CreateCommand(string procedureName, GenericDbParameter[] arguments)
        {
            MySqlConnection conn;
            if (this.keepConnection)
                conn = this.connection ??= new MySqlConnection(this.GetConnectionString());
            else
                conn = new MySqlConnection(this.GetConnectionString());

            var cmd = new MySqlCommand(procedureName, conn, this.transaction) { CommandType = CommandType.StoredProcedure };
            // A null array means no parameters. Parameters are added in argument order, and
            // StoredProcedureResult.Dispose relies on that order when it copies outputs back by
            // index.
            foreach (var arg in arguments ?? new GenericDbParameter[0])
                cmd.Parameters.Add(arg.CreateParameter());

            return (conn, cmd);
        }
        private void Release(MySqlConnection conn, MySqlCommand cmd)
        {
            cmd.Dispose();
            // A kept connection stays open until the context is disposed.
            if (!this.keepConnection)
                conn.Dispose();
        }
    }

    /// <summary>
    /// The open reader of one procedure call. Disposing it closes the reader, copies the output
    /// parameter values back into the <see cref="GenericDbParameter"/> array, and closes a
    /// per-command connection.
    /// </summary>
    public sealed class StoredProcedureResult : IDisposable
    {
        private readonly DbCommand command;
        private readonly GenericDbParameter[] arguments;
        private readonly DbConnection ownedConnection;

        internal StoredProcedureResult(DbDataReader reader, DbCommand command, GenericDbParameter[] arguments, DbConnection ownedConnection)
        {
            this.Reader = reader;
            this.command = command;
            this.arguments = arguments;
            this.ownedConnection = ownedConnection;
        }

        public DbDataReader Reader { get; }

        public void Dispose()
        {
            try
            {
                // Output values arrive only after every result set has been consumed.
                while (this.Reader.NextResult())
                {
                }
                this.Reader.Dispose();

                // With a null arguments array there is nothing to copy back.
                if (this.arguments != null)
                {
                    for (int i = 0; i < this.arguments.Length; i++)
                    {
                        // The index i matches because CreateCommand added one parameter per
                        // argument, in the same order.
                        if (this.arguments[i].Direction != ParameterDirection.Input)
                            this.arguments[i].Value = this.command.Parameters[i].Value;
                    }
                }
            }
            finally
            {
                // Runs even if draining or closing the reader throws, so the command and any
                // per-command connection are always released.
                this.command.Dispose();
                this.ownedConnection?.Dispose();
            }
        }
    }
}
