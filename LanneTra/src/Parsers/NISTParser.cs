using System.IO;

namespace LanneTra.Parsers
{
    /// <summary>
    /// Recognizes the hash files of the NIST NSRL: text whose first line is the header
    /// "SHA-1","MD5","CRC32","FileName",...
    /// </summary>
    public class NISTParser
    {
        private const string Header = "\"SHA-1\",\"MD5\",\"CRC32\",\"FileName\"";

        /// <summary>
        /// False for a file that cannot be read or does not start with the NSRL header.
        /// </summary>
        public bool CheckNISTFile(string path)
        {
            try
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    string line = reader.ReadLine();
                    return line != null && line.StartsWith(Header);
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
