/*
 * Wraps one embedded Firebird connection opened by path and gives subclasses typed helpers for
 * text commands, stored procedures and embedded SQL scripts, plus the shared name/value properties
 * table. Each helper creates a command on the shared connection inside lock(connection), so calls
 * from different threads run one at a time and a reader delegate runs while that lock is held. The
 * stored-procedure and non-query helpers route driver failures through CheckDiscEmptyException,
 * which turns a failure on a nearly full disk into DiscEmptyException. CreateDatabase is static
 * and prepares a new file before a provider is constructed on it; Dispose closes the connection.
 */
using System;
using System.Reflection;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Data.Common;

using UtilsLib.Utills;
using FirebirdSql.Data.FirebirdClient;

using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;


namespace P2CDatabase
{
    /// <summary>
    /// Owns one open connection to the embedded database file; every helper runs on that single
    /// connection, so Dispose must follow all use. The helpers take turns on it, because the case
    /// log is written to it from any thread.
    /// </summary>
    public class BaseProvider : IDisposable
    {
        /// <summary>
        /// Creates an empty database file using the same embedded connection settings the
        /// constructor uses, so a provider can open it afterwards. An IOException from the file
        /// move that follows is traced and not rethrown, so creation still returns normally.
        /// </summary>
        public static void CreateDatabase(string path)
        {
            // The constructor resolves its path the same way, so both name the same file.
            string dbPath = DriveUtil.ResolveMappedPath(path);

            // ServerType=1 selects the embedded engine of the Firebird client, so no server
            // process is involved; Pooling=false means disposing the connection closes it instead
            // of returning it to a pool.
            string cs = "ServerType=1;User=SYSDBA;Password=masterkey;Dialect=3;Pooling=false;Charset=UNICODE_FSS;Database=" + dbPath;
            FbConnection.CreateDatabase(cs);
            try
            {
                System.IO.File.Move(dbPath, dbPath);
            }
            catch (System.IO.IOException exc)
            {
                Trace.TraceError("Cannot rename case file: {0}", dbPath);
                Trace.WriteLine(exc);
            }
        }

        /// <summary>
        /// Opens the connection at once: a DbException from the driver reaches the caller as is,
        /// and any other failure is wrapped in an Exception naming the database path. A provider
        /// that finishes construction therefore holds an open connection.
        /// </summary>
        public BaseProvider(string path)
        {
            dbPath = UtilsLib.Utills.DriveUtil.ResolveMappedPath(path);
            // The assembly of the runtime type, not of BaseProvider, is searched for embedded
            // scripts, so a subclass in another assembly would look for the P2CDatabase.Scripts
            // resources in its own assembly.
            assembly = Assembly.GetAssembly(GetType());
            conString = "ServerType=1;User=SYSDBA;Password=masterkey;Dialect=3;pooling=false;Charset=UNICODE_FSS;Database=" + dbPath;

            try
            {
                connection = new FbConnection(conString);
                connection.Open();
            }
            catch (DbException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw new Exception(string.Format("Can not open database \"{0}\"", dbPath), exc);
            }
        }

        #region Fields

        /// <summary>
        /// One shared pass-through convertor is the default for every provider instance; it returns
        /// each time unchanged.
        /// </summary>
        protected static DefaultTimeConvertor defaultTimeConvertor = new DefaultTimeConvertor();

        protected FbConnection connection = null;
        protected string conString = null;
        protected string dbPath = null;

        protected Assembly assembly = null;

        /// <summary>
        /// Replaced through TimeConvertor; this class itself only stores it.
        /// </summary>
        protected ITimeConvertor timeConvertor = defaultTimeConvertor;

        public class DefaultTimeConvertor : ITimeConvertor
        {
            public DateTime Convert(DateTime time)
            {
                return time;
            }
        }

        #endregion

        #region Properties

        public string DBPath
        {
            get { return dbPath; }
        }

        public ITimeConvertor TimeConvertor
        {
            get { return timeConvertor; }
            set { timeConvertor = value; }
        }
        #endregion

        /// <summary>
        /// Runs a text query and hands the open reader to readerDelegate; reader and command are
        /// disposed when the delegate returns, so rows must be consumed inside it. Failures here
        /// are not passed through CheckDiscEmptyException.
        /// </summary>
        protected void ExecuteReader(string commandText, DBReaderDelegate readerDelegate)
        {
            lock (connection)
            using (FbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = commandText;
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    readerDelegate(reader);
                }
            }
        }

        /// <summary>
        /// Stored-procedure form of the reader helper: commandPrepare, when not null, adds
        /// parameters before execution.
        /// </summary>
        protected void ExecuteReader(string procName, FbCommandDelegate commandPrepare,
                                            DBReaderDelegate readerDelegate)
        {
            lock (connection)
            using (FbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = procName;
                cmd.CommandType = CommandType.StoredProcedure;
                if (commandPrepare != null)
                {
                    commandPrepare(cmd);
                }
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    readerDelegate(reader);
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows; driver
        /// errors reach the caller unchanged.
        /// </summary>
        protected object ExecuteScalar(string commandText)
        {
            object ret = null;

            lock (connection)
            using (FbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = commandText;
                cmd.CommandType = CommandType.Text;
                ret = cmd.ExecuteScalar();
            }

            return ret;
        }

        /// <summary>
        /// On FbException, CheckDiscEmptyException always throws; an AccessViolationException is
        /// rethrown only while the disk still has free space, otherwise control falls through and
        /// null is returned.
        /// </summary>
        protected object ExecuteScalar(string procName, FbCommandDelegate commandPrepare)
        {
            try
            {
                object ret = null;

                lock (connection)
                using (FbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = procName;
                    cmd.CommandType = CommandType.StoredProcedure;
                    if (commandPrepare != null)
                    {
                        commandPrepare(cmd);
                    }
                    ret = cmd.ExecuteScalar();
                }

                return ret;
            }
            catch (System.AccessViolationException exc)
            {
                CheckDiscEmptyException(exc);
            }
            catch (FbException exc)
            {
                CheckDiscEmptyException(exc);
            }
            return null;
        }

        protected int ExecuteNonQuery(string procName, FbCommandDelegate commandPrepare)
        {
            return ExecuteNonQuery(procName, commandPrepare, null);
        }

        /// <summary>
        /// commandGetOutput runs after execution, still inside the lock and before the command is
        /// disposed, so it can read output parameter values set by the procedure. Returns the
        /// affected row count, or 0 when an access violation on a nearly full disk is absorbed.
        /// </summary>
        protected int ExecuteNonQuery(string procName, FbCommandDelegate commandPrepare, FbCommandDelegate commandGetOutput)
        {
            try
            {
                int ret = 0;

                lock (connection)
                using (FbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = procName;
                    cmd.CommandType = CommandType.StoredProcedure;
                    if (commandPrepare != null)
                    {
                        commandPrepare(cmd);
                    }
                    ret = cmd.ExecuteNonQuery();

                    if (commandGetOutput != null)
                    {
                        commandGetOutput(cmd);
                    }
                }
                return ret;
            }
            catch (System.AccessViolationException exc)
            {
                CheckDiscEmptyException(exc);
            }
            catch (FbException exc)
            {
                CheckDiscEmptyException(exc);
            }
            return 0;
        }

        protected int ExecuteNonQuery(string commandText)
        {
            try
            {
                lock (connection)
                using (FbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = commandText;
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (System.AccessViolationException exc)
            {
                CheckDiscEmptyException(exc);
            }
            catch (FbException exc)
            {
                CheckDiscEmptyException(exc);
            }
            return 0;
        }

        /// <summary>
        /// Enlists the command in the caller's transaction; committing or rolling back stays with
        /// the caller.
        /// </summary>
        protected int ExecuteNonQuery(string commandText, FbTransaction transaction)
        {
            try
            {
                lock (connection)
                using (FbCommand cmd = connection.CreateCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = commandText;
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (System.AccessViolationException exc)
            {
                CheckDiscEmptyException(exc);
            }
            catch (FbException exc)
            {
                CheckDiscEmptyException(exc);
            }
            return 0;
        }

        protected int ExecuteNonQueryScript(string name)
        {
            return ExecuteNonQueryScript(name, null /*no transaction*/, false /*do not throw*/);
        }

        /// <summary>
        /// Loads the embedded resource P2CDatabase.Scripts.&lt;name&gt;.sql and runs it as a series
        /// of commands separated by '#', all on one command object under one lock. For example,
        /// "create table A (...)#insert into A ...#" splits into three pieces and the trailing
        /// blank piece is skipped. Returns the sum of positive affected-row counts only, so
        /// commands reporting -1 add nothing.
        /// </summary>
        protected int ExecuteNonQueryScript(string name, FbTransaction transaction, bool doThrow)
        {
            int ret = 0;
            using (Stream scriptStream = assembly.GetManifestResourceStream("P2CDatabase.Scripts." + name + ".sql"))
            {
                // A missing resource throws ArgumentException whatever doThrow says.
                if (scriptStream == null)
                    throw new System.ArgumentException("Unknown script name : " + name);

                using (TextReader script = new StreamReader(scriptStream, Encoding.ASCII))
                {
                    lock (connection)
                    using (FbCommand cmd = connection.CreateCommand())
                    {
                        cmd.Transaction = transaction;

                        string text = script.ReadToEnd();
                        string[] commands = text.Split('#');
                        foreach (string commandText in commands)
                        {
                            // Whitespace-only pieces, such as the one after a trailing '#', are
                            // never sent to the engine.
                            if (commandText.Trim() != "")
                            {
                                try
                                {
                                    cmd.CommandText = commandText;
                                    int count = cmd.ExecuteNonQuery();
                                    if (count > 0)
                                        ret += count;
                                }
                                catch (Exception exc)
                                {
                                    // With doThrow false a failing command is traced and the loop
                                    // goes on with the next one, so a script can be partly
                                    // applied.
                                    if (doThrow)
                                        throw;

                                    // Only the first line of the failing command goes into the
                                    // trace message, under the "DB Errors" category, which keeps
                                    // multi-line statements from flooding the log.
                                    string command = commandText;
                                    int posRN = command.IndexOf("\r\n");
                                    if (posRN != -1)
                                        command = command.Substring(0, posRN);
                                    Trace.WriteLine(
                                        new Exception(
                                            string.Format("Exception on execute script\r\n\"{0}\"", command), exc)
                                        , "DB Errors");
                                }
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Unlike ExecuteNonQueryScript, the whole resource is sent as one command without
        /// splitting on '#', so the script must hold a single statement that returns rows.
        /// </summary>
        protected void ExecuteReaderScript(string name, DBReaderDelegate readerDelegate)
        {
            using (Stream scriptStream = assembly.GetManifestResourceStream("P2CDatabase.Scripts." + name + ".sql"))
            {
                if (scriptStream == null)
                    throw new System.ArgumentException("Unknown script name : " + name);

                using (TextReader script = new StreamReader(scriptStream, Encoding.ASCII))
                {
                    string commandText = script.ReadToEnd();
                    lock (connection)
                    using (FbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = commandText;
                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            readerDelegate(reader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always throws: DiscEmptyException wrapping the driver error when free space is at or
        /// below the 1 MiB limit in Utils.DiscHasFreeSpace, otherwise the original FbException. If
        /// the drive cannot be queried, the exception from the free-space check replaces the
        /// original error.
        /// </summary>
        protected void CheckDiscEmptyException(FbException caught)
        {
            if (!Utils.DiscHasFreeSpace(dbPath))
            {
                throw new dorlafen.Interfaces.CaseDB.DiscEmptyException("DiscEmpty", caught);
            }

            throw caught;
        }

        /// <summary>
        /// Throws the access violation only while space remains; on a nearly full disk it returns,
        /// and the calling helper returns its null or 0 default.
        /// </summary>
        protected void CheckDiscEmptyException(System.AccessViolationException caught)
        {
            if (Utils.DiscHasFreeSpace(dbPath))
            {
                throw caught;
            }
        }

        #region Properties table

        /// <summary>
        /// Case, hash and WetStone databases all keep their name/value pairs in "p2c_Properties";
        /// a name already there gets the new value.
        /// </summary>
        public void AddProperty(string name, string value)
        {
            ExecuteNonQuery("p2c_AddProperty", delegate(FbCommand command)
            {
                command.Parameters.Add("@Name", FbDbType.VarChar, 100).Value = name;
                command.Parameters.Add("@Value", FbDbType.Text).Value = value;
            });
        }

        /// <summary>
        /// HashProperties is built inside the delegate because the reader is closed once
        /// ExecuteReader returns.
        /// </summary>
        public HashProperties GetHashProperties()
        {
            HashProperties properties = null;
            ExecuteReader("select \"Name\", \"Value\" from \"p2c_Properties\"", delegate(DbDataReader reader)
            {
                properties = new HashProperties(reader);
            });
            return properties;
        }

        public void UpdateLastModifiedProperty()
        {
            // Stores 24-hour local time with milliseconds in a year-first text form, so later
            // values also compare greater as strings.
            AddProperty("LastModified", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        /// <summary>
        /// Gives a new hash database its identity: a fresh Guid, the time and the type as its
        /// integer value.
        /// </summary>
        protected void CreateHashProperties(DatabaseType databaseType)
        {
            AddProperty("Guid", Guid.NewGuid().ToString());
            AddProperty("DatabaseType", ((int)databaseType).ToString());
            UpdateLastModifiedProperty();
        }
        #endregion

        #region IDisposable Members


        /// <summary>
        /// Clears the connection under a lock so a second call finds it null and does nothing; the
        /// helpers must not be used afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            lock (this)
            {
                if (connection != null)
                {
                    connection.Dispose();
                    connection = null;
                }
            }

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
