/*
 * Serializable classes for a search report. ReportKeeper holds the searched data, the search info,
 * the sources searched and the results. Each Result carries link text and a list of Hit objects.
 * Each Hit groups SingleHit entries, each holding found text with the text before and after it.
 */
using System;
using System.Collections.Generic;
using LanneTra.Tasks.Helpers;
using LanneTra.Tasks;

namespace LanneTra.Reports
{
    public class SearchReportClasses
    {
        [Serializable]
        public class SingleHit
        {
            public string TextBefore;
            public string TextAfter;
            public string FoundText;
        }

        [Serializable]
        public class Hit
        {
            public string MainString;
            public List<SingleHit> SingleHits = new List<SingleHit>();
            public Hit()
            {}
            public Hit(string mainStr)
            {
                MainString = mainStr;
            }
        }

        [Serializable]
        public class Result
        {
            public string Text;
            public string Link;
            public string LinkText;
            public List<Hit> Hits = new List<Hit>();
            public Result()
            {}
            public Result(string text)
            {
                Text = text;
            }
        }

        /// <summary>
        /// Paths is pre-created empty; the table fields come from Table.
        /// </summary>
        [Serializable]
        public class Source : Table
        {
            public List<string> Paths = new List<string>();
            public Source()
            {}
        }

        [Serializable]
        public class ReportKeeper : IReportKeeper
        {
            public string DataToSearch;
            /// <summary>
            /// SearchInfo starts null, while both lists start empty.
            /// </summary>
            public SearchInfo SearchInfo = null;
            public List<Source> Sources = new List<Source>();
            public List<Result> Results = new List<Result>();
        }
    }
}
