using System;
using System.Text;

namespace LanneTra.Parsers
{
    /// <summary>
    /// Turns a word list (one word or phrase a line) into a boolean search expression. A line
    /// starting with '+' must be found (AND), one starting with '-' must not (AND NOT), any other
    /// line is one of the alternatives (OR). Empty lines are skipped.
    /// </summary>
    public class LoadWordsParser
    {
        /// <summary>
        /// For example "+alpha", "-beta", "gamma" and "delta" give
        /// "alpha AND NOT beta AND (gamma OR delta)". A phrase with spaces, brackets or quotes is
        /// quoted, its own backslashes and quotes escaped.
        /// </summary>
        public string Parse(string text)
        {
            BooleanExpressionBuilder builder = new BooleanExpressionBuilder();
            StringBuilder word = new StringBuilder();

            foreach (string rawLine in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string line = rawLine.Trim();
                OperatorType type = OperatorType.Or;

                if (line.StartsWith("+"))
                    type = OperatorType.And;
                else if (line.StartsWith("-"))
                    type = OperatorType.Not;
                if (type != OperatorType.Or)
                    line = line.Substring(1).Trim();

                if (line.Length == 0)
                    continue;

                word.Append(line);
                if (line.IndexOfAny(new char[] { ' ', '\t', '(', ')', '"' }) >= 0)
                {
                    word.Replace("\\", "\\\\");
                    word.Replace("\"", "\\\"");
                    word.Insert(0, '"');
                    word.Append('"');
                }
                builder.AddWordToBuilder(type, word);
            }

            return builder.GetExpression();
        }
    }
}
