using System;
using System.Text.RegularExpressions;

namespace LanneTra.Parsers
{
    /// <summary>
    /// File filter
    /// </summary>
    public class FileFilter
    {
        private string name;
        private string mask;
        private string ext;

        /// <summary>
        /// Accepts only masks of the form "*.ext" with word characters in ext, e.g. "*.pst" gives
        /// "pst"; "*.tar.gz" and "*.*" are rejected.
        /// </summary>
        static Regex reMask = new Regex(@"^\*\.(\w+)$");

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">filter label</param>
        /// <param name="mask">filter mask</param>
        public FileFilter(string name, string mask)
        {
            this.name = name;
            this.mask = mask;

            var m = reMask.Match(this.mask);

            if (!m.Success)
            {
                // A mask that does not match throws, so every built filter always has a non-empty
                // extension.
                throw new ArgumentException("Wrong mask");
            }

            this.ext = m.Groups[1].Value;
        }

        /// <summary>
        /// Returns printable string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("{0} ({1})", name, mask);
        }

        /// <summary>
        /// Gets filter label
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets mask
        /// </summary>
        public string Mask
        {
            get { return this.mask; }
        }

        /// <summary>
        /// Gets extension
        /// </summary>
        public string Extension
        {
            get { return this.ext; }
        }
    }
}
