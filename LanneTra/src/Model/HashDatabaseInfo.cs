namespace LanneTra.Model
{
    /// <summary>
    /// A hash database file and the guid it is registered under.
    /// </summary>
    public class HashDatabaseInfo
    {
        private string path;
        private string guid;

        public HashDatabaseInfo(string path, string guid)
        {
            this.path = path;
            this.guid = guid;
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public string Guid
        {
            get { return guid; }
            set { guid = value; }
        }
    }
}
