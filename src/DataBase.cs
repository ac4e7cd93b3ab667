/*
 * Wraps ADO.NET behind a provider factory chosen from the DefaultDB connection string, so one code
 * path serves any provider registered with DbProviderFactories. Reads use commands built by
 * getSqlStringCommand and addInParameter and run through ExecuteDataset or FillDataset. Callers
 * open connections with GetConnection and dispose them themselves. Posting a DataSet is a
 * sequence: prepareDsForUpdation stamps R, T and TDT, then UpdateDataset writes the rows inside
 * the caller's transaction. UpdateDataset leaves the row states in place, so TrackUpdate and
 * UpdateDataForHO can then log the same changed rows in that transaction. Nothing is cached: the
 * config entry and the factory are looked up again on every use.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
    /// <summary>
    /// Database access for the data-access classes: connections for the "DefaultDB" connection
    /// string of the program's config, through the ADO.NET provider that its providerName names.
    /// </summary>
    public class DataBase
    {
        /// <summary>
        /// Read afresh on each access. If the config has no DefaultDB entry, this is null and the
        /// next member access throws NullReferenceException.
        /// </summary>
        private static ConnectionStringSettings DefaultDB
        {
            get { return ConfigurationManager.ConnectionStrings["DefaultDB"]; }
        }

        /// <summary>
        /// Resolved by provider invariant name each time. Connections, commands, adapters and
        /// command builders all come from it, so they belong to the same provider.
        /// </summary>
        private static DbProviderFactory Factory
        {
            get { return DbProviderFactories.GetFactory(DefaultDB.ProviderName); }
        }

        /// <summary>An open connection; the caller disposes it.</summary>
        public IDbConnection GetConnection()
        {
            // The connection is returned already open, and the callers' using blocks close it on
            // dispose.
            DbConnection conn = Factory.CreateConnection();
            conn.ConnectionString = DefaultDB.ConnectionString;
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Opens a short-lived connection only to read the name of the database it is bound to.
        /// </summary>
        public string getDataBaseName()
        {
            using (IDbConnection conn = GetConnection())
            {
                return conn.Database;
            }
        }

        public DataSet ExecuteDataset(IDbConnection conn, CommandType commandType, string commandText)
        {
            // createCommand returns the connection's own command; for an ADO.NET provider that is
            // a DbCommand, so this cast lets the shared adapter path run it.
            return ExecuteDataset(conn, (DbCommand)createCommand(conn, commandType, commandText));
        }

        public DataSet ExecuteDataset(IDbConnection conn, DbCommand command)
        {
            // The adapter names the tables Table, Table1 and so on when a batch returns several
            // result sets; the callers in these files read Tables[0].
            DataSet ds = new DataSet();
            using (DbDataAdapter adapter = selectAdapter(conn, command))
            {
                adapter.Fill(ds);
            }
            return ds;
        }

        /// <summary>An adapter that runs command on conn.</summary>
        private static DbDataAdapter selectAdapter(IDbConnection conn, DbCommand command)
        {
            // Binding the command to conn here is what lets a connectionless command from
            // getSqlStringCommand be passed in. Fill opens conn only if it is closed and restores
            // that state, so a caller's open connection stays open.
            DbDataAdapter adapter = Factory.CreateDataAdapter();
            command.Connection = (DbConnection)conn;
            adapter.SelectCommand = command;
            return adapter;
        }

        public object ExecuteScalar(IDbConnection conn, CommandType commandType, string commandText)
        {
            // Returns the first column of the first row, or null when the query yields no rows.
            return createCommand(conn, commandType, commandText).ExecuteScalar();
        }

        public int ExecuteNonQuery(IDbConnection conn, CommandType commandType, string commandText)
        {
            return createCommand(conn, commandType, commandText).ExecuteNonQuery();
        }

        public int ExecuteNonQuery(IDbTransaction tran, CommandType commandType, string commandText)
        {
            // Creating the command on tran.Connection does not enlist it, so the transaction is
            // attached explicitly before running.
            IDbCommand command = createCommand(tran.Connection, commandType, commandText);
            command.Transaction = tran;
            return command.ExecuteNonQuery();
        }

        private static IDbCommand createCommand(IDbConnection conn, CommandType commandType, string commandText)
        {
            IDbCommand command = conn.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            return command;
        }

        public DbCommand getSqlStringCommand(string query)
        {
            // The command has no connection yet; selectAdapter, or the caller, attaches one before
            // it runs.
            DbCommand command = Factory.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = query;
            return command;
        }

        public DbCommand getStoredProcCommand(string storedProcedureName)
        {
            // Built as text first and then switched to StoredProcedure, so one factory path
            // creates both kinds of command.
            DbCommand command = getSqlStringCommand(storedProcedureName);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        public void addInParameter(DbCommand command, string name, DbType dbType)
        {
            // Adds an input parameter whose value is SQL NULL.
            addInParameter(command, name, dbType, DBNull.Value);
        }

        public void addInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            // A date given as text is converted here, as SqlClient does itself.
            if (dbType == DbType.DateTime && value is string)
                value = (string)value == string.Empty ? (object)DBNull.Value : DateTime.Parse((string)value);
            // By this point a DateTime parameter given as text holds either a DateTime or
            // DBNull.Value. Empty text gives NULL, and text the current culture cannot parse has
            // already thrown FormatException.
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Direction = ParameterDirection.Input;
            // A null value becomes DBNull.Value, because providers do not send a null Value as SQL
            // NULL.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>Fills table tableName of ds from the command, on a connection of its own.</summary>
        public void FillDataset(DbCommand command, DataSet ds, string tableName)
        {
            // Uses its own connection, so this fill is outside any transaction the caller holds.
            // tableName picks, or creates, the table of ds that receives the rows.
            using (IDbConnection conn = GetConnection())
            using (DbDataAdapter adapter = selectAdapter(conn, command))
            {
                adapter.Fill(ds, tableName);
            }
        }

        /// <summary>Fills each table of ds with its rows whose idColumn is id.</summary>
        public void FillDatasetByID(DataSet ds, IDbConnection conn, string idColumn, string id)
        {
            foreach (DataTable table in ds.Tables)
            {
                // The table and column names go into the SQL text and only id is passed as a
                // parameter. Each table of ds must therefore match a database table of the same
                // name that has idColumn.
                DbCommand command = getSqlStringCommand("SELECT * FROM " + table.TableName + " WHERE " + idColumn + "=@id");
                addInParameter(command, "@id", DbType.String, id);
                using (DbDataAdapter adapter = selectAdapter(conn, command))
                {
                    // When the table has a primary key, Fill merges on it, so refilling a loaded
                    // table updates the matching rows instead of adding duplicates.
                    adapter.Fill(table);
                }
            }
        }

        /// <summary>The server's current date and time.</summary>
        public DateTime GetEntrydt()
        {
            using (IDbConnection conn = GetConnection())
            {
                // Uses the server's clock, not the client's, so TDT stamps from different machines
                // share one time source.
                return Convert.ToDateTime(ExecuteScalar(conn, CommandType.Text, "SELECT CURRENT_TIMESTAMP"));
            }
        }

        public void prepareDsForUpdation(DataSet ds, string tableName, EntryEnum entry)
        {
            // The server time is read once, so every row touched by this call gets the same TDT.
            prepareDsForUpdation(ds, entry, GetEntrydt(), tableName);
        }

        /// <summary>
        /// Marks the rows of table tableName ("" for every table) for writing: R=2 for a Delete
        /// entry (the rows are then read as removed), else R=0; T=0 where empty; TDT=entryDt.
        /// </summary>
        public void prepareDsForUpdation(DataSet ds, EntryEnum entry, DateTime entryDt, string tableName)
        {
            foreach (DataTable table in ds.Tables)
            {
                // The comparison ignores case: with tableName "form", table Form matches; with "",
                // every table is processed.
                if (tableName != string.Empty && string.Compare(table.TableName, tableName, true) != 0)
                    continue;
                foreach (DataRow row in table.Rows)
                {
                    // Deleted rows are skipped because reading or writing their current values
                    // throws DeletedRowInaccessibleException.
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    // R is overwritten on every live row whatever it held: 2 for a Delete entry,
                    // otherwise 0.
                    if (table.Columns.Contains("R"))
                        row["R"] = entry == EntryEnum.Delete ? 2 : 0;
                    if (table.Columns.Contains("T") && row["T"] == DBNull.Value)
                        row["T"] = 0;
                    if (table.Columns.Contains("TDT"))
                        row["TDT"] = entryDt;
                }
            }
        }

        /// <summary>Records each added, changed or removed row of the table in UpdateTrack.</summary>
        public void TrackUpdate(DataSet ds, EntryEnum entry, IDbTransaction tran, string tableName, string idColumn)
        {
            insertChangedRows("INSERT INTO UpdateTrack (TableName, RecId, Entry, TNO, UserId, TrackDt) VALUES (@table, @id, @entry, @tno, @user, CURRENT_TIMESTAMP)",
                ds, entry, tran, tableName, idColumn);
        }

        /// <summary>Queues each added, changed or removed row of the table for the head office in HOData.</summary>
        public void UpdateDataForHO(DataSet ds, EntryEnum entry, IDbTransaction tran, string tableName, string idColumn)
        {
            insertChangedRows("INSERT INTO HOData (TableName, RecId, Entry, TNO) VALUES (@table, @id, @entry, @tno)",
                ds, entry, tran, tableName, idColumn);
        }

        private void insertChangedRows(string insertSql, DataSet ds, EntryEnum entry, IDbTransaction tran, string tableName, string idColumn)
        {
            DataTable table = ds.Tables[tableName];
            // Only Added, Modified and Deleted rows are logged, one INSERT each.
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Unchanged || row.RowState == DataRowState.Detached)
                    continue;
                // A deleted row's id and TNO come from its Original version, because its Current
                // version can no longer be read.
                DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
                // A fresh command for each row, bound to tran's connection and to tran, so the log
                // rows commit or roll back together with the data.
                DbCommand command = getSqlStringCommand(insertSql);
                command.Connection = (DbConnection)tran.Connection;
                command.Transaction = (DbTransaction)tran;
                addInParameter(command, "@table", DbType.String, table.TableName);
                addInParameter(command, "@id", DbType.String, row[idColumn, version].ToString());
                // Entry is stored as the enum name: Add, Edit or Delete.
                addInParameter(command, "@entry", DbType.String, entry.ToString());
                // TNO is sent as NULL when the table has no such column. The user id is the one in
                // Settings.userInfo at the time of the call.
                addInParameter(command, "@tno", DbType.String, table.Columns.Contains("TNO") ? row["TNO", version] : null);
                addInParameter(command, "@user", DbType.String, Settings.userInfo.userId);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>Writes every table of ds, each keyed by its PrimaryKey, inside tran.</summary>
        public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction tran)
        {
            foreach (DataTable table in ds.Tables)
            {
                // Every table needs a primary key, or PrimaryKey[0] throws
                // IndexOutOfRangeException. Tables are written in the order of ds.Tables.
                UpdateDataset(ds, entry, tran, table.TableName, table.PrimaryKey[0].ColumnName);
            }
        }

        /// <summary>
        /// Writes the added, changed and removed rows of the table inside tran. The rows keep
        /// their state, so that UpdateDataForHO can queue the same rows afterwards.
        /// </summary>
        public void UpdateDataset(DataSet ds, EntryEnum entry, IDbTransaction tran, string tableName, string idColumn)
        {
            DataTable table = ds.Tables[tableName];
            // The SELECT * gives the command builder the columns and key it needs to generate the
            // INSERT, UPDATE and DELETE commands.
            using (DbDataAdapter adapter = selectAdapter(tran.Connection, getSqlStringCommand("SELECT * FROM " + table.TableName)))
            using (DbCommandBuilder builder = Factory.CreateCommandBuilder())
            {
                // The builder runs this select to learn the schema, so the select joins tran, as
                // do the generated commands below.
                adapter.SelectCommand.Transaction = (DbTransaction)tran;
                builder.DataAdapter = adapter;
                // OverwriteChanges makes UPDATE and DELETE match rows on the key alone. A row
                // someone else changed after it was read is overwritten rather than raising a
                // concurrency error.
                builder.ConflictOption = ConflictOption.OverwriteChanges;
                adapter.InsertCommand = builder.GetInsertCommand();
                adapter.UpdateCommand = builder.GetUpdateCommand();
                adapter.DeleteCommand = builder.GetDeleteCommand();
                adapter.InsertCommand.Transaction = adapter.UpdateCommand.Transaction = adapter.DeleteCommand.Transaction = (DbTransaction)tran;
                // With AcceptChangesDuringUpdate off, the written rows stay Added, Modified or
                // Deleted after Update, and the logging methods rely on that. Writing the same
                // DataSet again without AcceptChanges sends the same rows again.
                adapter.AcceptChangesDuringUpdate = false;
                adapter.Update(table);
            }
        }
    }
}
