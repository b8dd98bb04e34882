/*
 * Cleans up names for files and directories. Characters that cannot appear in names are replaced
 * with '_', file masks are checked for correct quoting, and free paths are found by appending a
 * counter.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace dorlafen.Framework.File
{
    public class NameChecker
    {
        /// <summary>
        /// Used by CheckNameAndCorrect; it includes '=' and '&amp;', which the limited set leaves
        /// alone.
        /// </summary>
        private static char[] forbiddenSymbols = {'/', '?', '=', '&' };

        /// <summary>
        /// символы которые могут быть в метке ASPx, но не могут быть в имени файла на диске
        /// исключаем '=' '&' т.к. они могут быть и в имени файла
        /// </summary>
        private static char[] forbiddenSymbolsLimited = { '/', '?' };
		
		private static char replacementSymbol = '_' ;

		/// <summary>
		/// Fills the lookup before any method runs. The field initializer below still runs first,
		/// because static field initializers run before the static constructor body.
		/// </summary>
		static NameChecker()
		{
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				invalidFileNameChars.Add(c, null);
			}
		}
		static System.Collections.Generic.Dictionary<char, object> invalidFileNameChars = new System.Collections.Generic.Dictionary<char, object>();
		
		/// <summary>
		/// Replaces every forbidden symbol in the caller's string and returns false if anything was
		/// replaced; for example, "a?b=c" becomes "a_b_c" and the result is false.
		/// </summary>
		public static bool CheckNameAndCorrect(ref string s)
		{
			bool res = true;
			foreach(char symbol in forbiddenSymbols)
			{
				if(s.IndexOf(symbol) != -1)
				{
					s = s.Replace(symbol, replacementSymbol);
					res = false;
				}
			}
			
			return res;
		}

		/// <summary>
		/// Works per character on a copy, so the input string is untouched; for example, "a:b"
		/// becomes "a_b" where ':' is invalid, as on Windows.
		/// </summary>
		public static string FixWinName(string s)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(s);
			for (int i = 0; i < sb.Length; i++)
			{
				if (invalidFileNameChars.ContainsKey(sb[i]))
				{
					sb[i] = replacementSymbol;
				}
			}
			return sb.ToString();
		}


        public static bool CheckNameAndCorrectLimited(ref string s)
        {
            bool res = true;
            foreach (char symbol in forbiddenSymbolsLimited)
            {
                if (s.IndexOf(symbol) != -1)
                {
                    s = s.Replace(symbol, replacementSymbol);
                    res = false;
                }
            }

            return res;
        }

        public enum FileMaskState
        {
            FileMaskIsOK = 0,
            FileMaskIsEmpty = 1,
            FileMaskAllSymbolsAreSeparators = 2,
            FileMaskNoSeparatorBefoge = 3,
            FileMaskNoSeparatorAfter = 4,
            FileMaskNoClosing = 5,
            FileMaskNothingBetween = 6,
            FileMaskIsNotValid = 7
        }

        public static FileMaskState FileMaskIsValid(string mask)
        {
            // Checked first so that mask[0] below is in range.
            if (mask.Length == 0)
                return FileMaskState.FileMaskIsEmpty;


            int ind = -1;
            int sepFind = -1;
            string sep = ", ;";
            int i = 0;
            // Skips leading separators (comma, space, semicolon). If the loop reaches the end
            // while still on a separator, the mask names nothing; for example, " ;" returns
            // FileMaskAllSymbolsAreSeparators.
            do
            {
                sepFind = sep.IndexOf(mask[i++]);
            }
            while (sepFind != -1 && i < mask.Length);
            if (i >= mask.Length && sepFind != -1)
                return FileMaskState.FileMaskAllSymbolsAreSeparators;

            ind = -1;
            sepFind = -1;
            // Walks the quoted segments from left to right, reusing sepFind as the closing quote's
            // index so each search resumes after it. An opening quote needs a separator before it
            // unless it starts the mask, and a closing quote needs one after it unless it ends the
            // mask. So "\"a b\";*.txt" passes, "x\"a\"" gives FileMaskNoSeparatorBefoge and "\"\""
            // gives FileMaskNothingBetween.
            do {
                ind = mask.IndexOf('\"', sepFind += 1);
                if (ind != -1)
                {
                    if (ind != 0)
                    {
                        if (sep.IndexOf(mask[ind - 1]) == -1)
                            return NameChecker.FileMaskState.FileMaskNoSeparatorBefoge;
                    }

                    sepFind = mask.IndexOf('\"', ind + 1);
                    if (sepFind == -1)
                        return NameChecker.FileMaskState.FileMaskNoClosing;

                    if (sepFind - ind == 1)
                        return NameChecker.FileMaskState.FileMaskNothingBetween;

                    if (sepFind != mask.Length - 1)
                    {
                        if (sep.IndexOf(mask[sepFind + 1]) == -1)
                            return NameChecker.FileMaskState.FileMaskNoSeparatorAfter;
                    }
                }
            }
            while (ind != -1);
            

            return FileMaskState.FileMaskIsOK;
        }
	
        /// <summary>
        /// Joins two path parts; separators at the start of path2 are dropped, so it never
        /// replaces path1.
        /// </summary>
        public static string PathCombine(string path1, string path2)
        {
            return Path.Combine(path1, path2.TrimStart('\\', '/'));
        }

        /// <summary>
        /// The path itself when no file has it, else the first free "name (n).ext", from n = 1.
        /// </summary>
        public static string CreateUniqueFileName(string path)
        {
            // Path.GetExtension keeps the dot, so "c:\t\a.txt" gives the stem "c:\t\a" and
            // candidates such as "c:\t\a (1).txt".
            return CreateUniqueName(path, Path.GetExtension(path));
        }

        /// <summary>
        /// The path itself when nothing has it, else the first free "name (n)", from n = 1.
        /// </summary>
        public static string CreateUniqueDirName(string path)
        {
            return CreateUniqueName(path, "");
        }

        private static string CreateUniqueName(string path, string extension)
        {
            string stem = path.Substring(0, path.Length - extension.Length);
            string result = path;
            // Files and directories both count as taken, so the result names neither; i counts up
            // from 1 until a candidate is free.
            for (int i = 1; System.IO.File.Exists(result) || Directory.Exists(result); i++)
            {
                result = String.Format("{0} ({1}){2}", stem, i, extension);
            }
            return result;
        }
	}
}
