/*
 * A session bound to one connection: Start hands the root storage node's user context and storage,
 * plus the caller's option bytes, to that connection's index processor for data acquisition.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Sessions
{
  public class DataAcquisitionSession : BaseSession
  {
    private Connection connection;
    public DataAcquisitionSession(Connection connection)
      : base(connection.SessionManager)
    {
      this.connection = connection;
    }
    public void Start(StorageNode rootNode, byte[] options)
    {
      connection.IndexProcessor.DataAcquisition(rootNode.UserContext, this, rootNode.Storage, options);
    }
  }
}
