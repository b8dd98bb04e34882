using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;

namespace P2CDatabase
{
    /// <summary>
    /// Reads the rows of an executed command.
    /// </summary>
    public delegate void DBReaderDelegate(DbDataReader reader);

    /// <summary>
    /// Sets a command's parameters before it runs, or reads its output parameters after.
    /// </summary>
    public delegate void FbCommandDelegate(FbCommand command);
}
