/*
 * Plain data holders: a user's name, hash and domain fields, and a record tying a SID and user
 * name to those hashes and an INode.
 */
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Smart_Analyser
{
    public class UserHash
    {
        public string UserName;
        public string Hash;
        public string Domain;
        public string DomainName;   
    }
    public class UserRegInfo
    {
        public string SID;
        public string UserName;
        public UserHash HashData;
        public INode userRegNode;
    }
}
