using System;
using System.Collections.Generic;

using System.Data.Common;
using FirebirdSql.Data.FirebirdClient;

using dorlafen.Interfaces.CaseDB;



namespace P2CDatabase
{
    /// <summary>
    /// A WetStone hash database: groups and products of known files, each file listed by its MD5.
    /// </summary>
    public class WetStoneDataProvider : BaseProvider, IWetStoneProvider
    {
        public WetStoneDataProvider(string dbPath)
            : base(dbPath)
        {
        }

        public void CreateWetStoneDatabase()
        {
            ExecuteNonQueryScript("CreateProperties");
            ExecuteNonQueryScript("CreateWetStoneDatabase");
        }

        public void CreateHashProperties()
        {
            CreateHashProperties(DatabaseType.Wetstone);
        }

        public List<WetstoneGroupInfo> GetGroupInfo()
        {
            List<WetstoneGroupInfo> groups = new List<WetstoneGroupInfo>();
            ExecuteReader("select \"Id\", \"Name\", \"Description\", \"Version\" from \"p2c_WSGroups\" order by \"Id\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    groups.Add(new WetstoneGroupInfo(reader));
                }
            });
            return groups;
        }

        /// <summary>
        /// Maps each group id to the number of files it lists; empty groups are left out.
        /// </summary>
        public Dictionary<int, int> GetWetstoneGroupCountInfo()
        {
            Dictionary<int, int> counts = new Dictionary<int, int>();
            ExecuteReader("select \"Group_Id\" as \"GroupId\", cast(count(*) as integer) as \"Count\" from \"p2c_WSHashes\" group by \"Group_Id\"", delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    WetstoneGroupCountInfo info = new WetstoneGroupCountInfo(reader);
                    counts.Add(info.GroupId, info.Count);
                }
            });
            return counts;
        }

        public int GetHashesCount()
        {
            return Convert.ToInt32(ExecuteScalar("select count(*) from \"p2c_WSHashes\""));
        }

        /// <summary>
        /// How many files hold this MD5, in any letter case.
        /// </summary>
        public int CheckMd5(string md5)
        {
            return (int)ExecuteScalar("p2c_CheckWSMd5", delegate(FbCommand command)
            {
                command.Parameters.Add("@Md5", FbDbType.VarChar, 32).Value = md5;
            });
        }

        /// <summary>
        /// Each file with this MD5, with its group and product.
        /// </summary>
        public List<WetstoneResultInfo> GetRecordInfo(string md5)
        {
            List<WetstoneResultInfo> infos = new List<WetstoneResultInfo>();
            ExecuteReader("p2c_GetWSRecordInfo", delegate(FbCommand command)
            {
                command.Parameters.Add("@Md5", FbDbType.VarChar, 32).Value = md5;
            }, delegate(DbDataReader reader)
            {
                while (reader.Read())
                {
                    infos.Add(new WetstoneResultInfo(reader));
                }
            });
            return infos;
        }

        /// <summary>
        /// Null when no product has this id.
        /// </summary>
        public WetstoneProductInfo GetProductInfo(int productId)
        {
            WetstoneProductInfo info = null;
            ExecuteReader("p2c_GetWSProductInfo", delegate(FbCommand command)
            {
                command.Parameters.Add("@Product_Id", FbDbType.Integer).Value = productId;
            }, delegate(DbDataReader reader)
            {
                if (reader.Read())
                {
                    info = new WetstoneProductInfo(reader);
                }
            });
            return info;
        }

        /// <summary>
        /// Deletes the group and the files it lists.
        /// </summary>
        public void DeleteGroup(int id)
        {
            ExecuteNonQuery("p2c_DeleteWSGroup", delegate(FbCommand command)
            {
                command.Parameters.Add("@Id", FbDbType.Integer).Value = id;
            });
        }

        public void RebalanceWSIndeces()
        {
            ExecuteNonQueryScript("RebalanceWSIndeces");
        }
    }
}
