/*
 * Represents one named hash table as a tree node: it reports itself as a readable container in the
 * Hashes category. Item queries, description edits and deletions are forwarded to the data
 * provider given at construction, with the node's name passed as the group for queries. The node
 * creates no reader and exposes no property bag.
 */
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;
using LanneTra.Model;
using System.Collections.Generic;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Nodes.Hashes
{
  public class TableNode : BaseContainerNode
  {
    private string name;
    private IDataProvider provider;

    public TableNode(INode parentNode, string name, IDataProvider provider) 
      : base(parentNode)
    {
      this.name = name;
      this.provider = provider;
    }

    protected override IReader CreateReader()
    {
      return null;
    }

    #region INode Members

    public override bool CanView
    {
      get { return true; }
    }

    public override bool IsContainer
    {
      get { return true; }
    }

    public override bool NodesReaded
    {
      get { return true; }
    }

    public override NodeCategory Category
    {
      get { return NodeCategory.Hashes; }
    }

    public override string Name
    {
      get { return name; }
    }

    public override string IconName
    {
      get { return "table"; }
    }

    public override PropertyBag PropertyBag
    {
      get { return null; }
    }
    #endregion

    public List<Md5Item> GetItems(string ExprDescription, string StartMd5, string EndMd5, bool Descending, int MaxCount)
    {
      // Passes the caller's range, order and limit unchanged and returns whatever list the
      // provider builds for this table name.
      return this.provider.GetGroupMd5s(name, ExprDescription, StartMd5, EndMd5, Descending, MaxCount);      
    }

    public void EditMD5Description(int recordId, string description)
    {
      this.provider.EditMD5Description(recordId, description);
    }

    public void DeleteMD5(int recordId)
    {
      this.provider.DeleteMD5(recordId);     
      // Only deletion raises the main model's hashes-database-changed notification; description
      // edits do not.
      LanneTra.Model.Model.MainModel.OnHashesDatabaseChanged();
    }
  }
}
