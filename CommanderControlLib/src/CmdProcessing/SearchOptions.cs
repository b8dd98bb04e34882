/*
 * Turns a free-text search command line into a SearchInfo. Words and boolean operators become the
 * text query, while a brace-wrapped field token is pulled out together with the argument that
 * follows it and turned into a date filter. ParseSearchOptions first normalizes operators through
 * ProcessBoolOperators, then sends each field token through ProcessField to ProcessDateFilter,
 * which appends to the filter list of the shared searchInfo. The remaining words are joined by
 * single spaces and stored as UTF-16 bytes, and the accumulated result is read through the
 * SearchInfo property.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanneTra.Tasks.Helpers;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Contexts;
using System.Globalization;

namespace CommanderControlLib.CmdProcessing
{
    public class SearchOptions
    {
        /// <summary>
        /// Canonical uppercase operator forms produced by FormatBoolOperator; IsBoolean matches
        /// these exactly, so it only recognizes operators after normalization.
        /// </summary>
        List<string> booleanOperators;

        /// <summary>
        /// Shared result object: each ParseSearchOptions call adds date filters to it and replaces
        /// SearchData only when words remain, so repeated calls accumulate filters.
        /// </summary>
        SearchInfo searchInfo = new SearchInfo();


        public SearchOptions()
        {
            booleanOperators = new List<string>();
            booleanOperators.Add("AND");
            booleanOperators.Add("NOT");
            booleanOperators.Add("AND NOT");
            booleanOperators.Add("OR");            
        }

        public void ParseSearchOptions(string options)
        {
            List<string> args = CommandParser.BreakCommandLine(options);
            // Operators are normalized before the scan so the IsBoolean checks below see "AND",
            // "OR", "NOT" or "AND NOT"; a "has" or "xor" token makes this throw.
            args = ProcessBoolOperators(args);
            List<string> resultArgs = new List<string>();
            for (int i = 0; i < args.Count; i++)
            {
                string curArg = args[i];
                if (curArg.Length == 0)
                {
                    continue;
                }
                // A token starting with a quote is kept as a search word even when it contains a
                // brace.
                bool qouted = curArg[0] == '"';
                if (curArg.Contains("{") && !qouted)
                {
                    string nextArg = "";
                    // When the field token is last, its argument stays empty, and
                    // ProcessDateFilter then adds no filter.
                    if ((i + 1) != args.Count)
                    {
                        nextArg = args[++i];
                    }
                    ProcessField(curArg, nextArg);
                    //remove bool operators after a column filter
                    if (resultArgs.Count > 0)
                    {
                        // Drops an operator that joined the previous word to the filter, e.g.
                        // tokens "cats AND {daterange} X..Y dogs" leave the query "cats dogs".
                        if (IsBoolean(resultArgs[resultArgs.Count - 1]))
                        {
                            resultArgs.RemoveAt(resultArgs.Count - 1);
                        }
                    }
                    // With no words yet, a leading boolean operator right after the filter is
                    // dropped.
                    if (resultArgs.Count == 0 && (i + 1) < args.Count && IsBoolean(args[i + 1]))
                    {
                        i++;
                    }
                }
                else
                {
                    resultArgs.Add(curArg);
                }
            }
            StringBuilder sb = new StringBuilder();
            foreach (string arg in resultArgs)
            {
                sb.Append(arg);
                sb.Append(" ");
            }
            // With no words left, for example when only a date filter was given, SearchData keeps
            // whatever value it had before.
            if (sb.Length > 0)
            {
                // Removes the separator appended after the last word.
                sb.Remove(sb.Length - 1, 1);
                searchInfo.SearchData = Encoding.Unicode.GetBytes(sb.ToString());
            }
        }

        /// <summary>
        /// Merges "and not" or "but not" (any case) into one "AND NOT" token and consumes both
        /// words; every other token goes through FormatBoolOperator alone, so a lone "but" stays a
        /// plain word.
        /// </summary>
        private List<string> ProcessBoolOperators(List<string> args)
        {
            List<string> resultArgs = new List<string>();
            for (int i = 0; i < args.Count; i++)
            {
                if ((args[i].ToLower() == "but" || args[i].ToLower() == "and"))
                {
                    if ((i + 1) < args.Count && args[i + 1].ToLower() == "not")
                    {
                        resultArgs.Add(FormatBoolOperator(string.Format("{0} {1}", args[i], args[i + 1])));
                        i++;
                        continue;
                    }
                }
                resultArgs.Add(FormatBoolOperator(args[i]));
            }
            return resultArgs;
        }

        /// <summary>
        /// Case-insensitive mapping to the canonical operator; any other token comes back
        /// unchanged, keeping its original case.
        /// </summary>
        private string FormatBoolOperator(string str)
        {
            switch (str.ToLower())
            {
                case "and": return "AND";
                case "or": return "OR";
                case "not": return "NOT";
                case "but not": return "AND NOT";
                case "and not": return "AND NOT";
                case "has": throw new Exception("HAS operator is not supported");
                case "xor": throw new Exception("XOR operator is not supported");
                default: return str;
            }
        }

        private bool IsBoolean(string str)
        {
            return booleanOperators.Contains(str);
        }

        /// <summary>
        /// Strips braces and quotes from both ends, then splits "name:format" on the colon; e.g.
        /// "{DateRange:yyyy-mm-dd}" gives name "DateRange" and format "yyyy-mm-dd". A bare name
        /// leaves the format empty, more than one colon throws, and only "daterange" in any case is
        /// accepted.
        /// </summary>
        public void ProcessField(string field, string argument)
        {


            field = field.Trim(new char[] { '{', '}', '\"' });
            
            string[] items = field.Split(new char[] { ':' });

            if (items.Length == 0)
            {
                return;
            }
            if (items.Length > 2)
            {
                throw new Exception(string.Format("Wrong field format {0}", field));
            }
            string name = "";
            string format = "";
            if (items.Length > 0)
            {
                name = items[0];
            }
            if (items.Length > 1)
            {
                format = items[1];
            }

            switch (name.ToLower())
            {
                case "daterange":
                    ProcessDateFilter(argument, format);
                    break;
                default:
                    throw new Exception(string.Format("This field isn't supported: {0}", name));
            }
        }

        /// <summary>
        /// Builds one DateTimeFilter from a range argument and adds it to searchInfo unless both
        /// ends are empty; a FormatException from ParseExact propagates to the caller.
        /// </summary>
        public void ProcessDateFilter(string argument, string format)
        {

            argument = argument.Trim(new char[] { '\"' });

            // Splitting on dots: "X..Y" gives three parts, a bounded range; "..Y" and "X.." also
            // give three parts with one side empty, which becomes an open end; a value without
            // dots is a single day. Any other part count leaves both ends empty, so nothing is
            // added.
            string[] itmes = argument.Split(new char[] { '.' });
            string fromStr = "";
            string toStr = "";
            bool isSingleDay = false;
            if (itmes.Length == 3)
            {
                fromStr = itmes[0];
                toStr = itmes[2];                
            }
            else if(itmes.Length == 1)
            {
                if (argument.StartsWith(".."))
                {
                    toStr = itmes[1];
                }
                else if (argument.EndsWith(".."))
                {
                    fromStr = itmes[0];
                }
                else
                {
                    // Both ends use the same date; To is moved a day later below so the range
                    // covers that whole day.
                    isSingleDay = true;
                    toStr = fromStr = itmes[0];
                }
            }

            if (format.Length == 0)
            {
                format = "yyyy/MM/dd";
            }
            else
            {
                // User format letters are lowered, then "m" stands for month and "n" for minute;
                // e.g. "YYYY-MM-DD" becomes "yyyy-MM-dd".
                format = format.ToLower();
                // m - is months
                format = format.Replace("m", "M");
                // n - is minutes
                format = format.Replace("n", "m");
            }
            // A fixed en-US culture without user overrides makes parsing, including the "/" date
            // separator in the default format, independent of the machine's regional settings.
            var provider = new CultureInfo("en-US", false);

            DateTimeFilter searchFilter = new DateTimeFilter();
            searchFilter.TypeOfDateID = 1;
            searchFilter.OperatorID = 1;
            
            bool isStart = false;
            bool isEnd = false;
            if (fromStr.Length > 0)
            {
                searchFilter.From = DateTime.ParseExact(fromStr, format, provider);
                isStart = true;
            }
            else
            {
                // A missing start means no lower bound.
                searchFilter.From = DateTime.MinValue;
            }
            if (toStr.Length > 0)
            {
                DateTime nextDay = DateTime.ParseExact(toStr, format, provider);
                if (isSingleDay)
                {
                    // E.g. a single day parsed as midnight gets a To at the following midnight.
                    nextDay = nextDay.AddHours(24);
                }
                searchFilter.To = nextDay;
                isEnd = true;
            }
            else
            {
                // A missing end means no upper bound.
                searchFilter.To = DateTime.MaxValue;
            }


			// With both ends empty, from an empty or malformed argument, no filter is added.
			if( isEnd || isStart)
				searchInfo.NEMXParams.NEMX_dateTimeFilters.Add(searchFilter);
        }

        public SearchInfo SearchInfo
        {
            get { return searchInfo; }
        }
        
    }
}
