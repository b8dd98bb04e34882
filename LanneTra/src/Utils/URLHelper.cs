/*
 * Expands query-string URLs into concrete item URLs, splits them into a common prefix and names,
 * parses parameters and trims URLs to a depth. GetFullURLs parses the query through GetParameters
 * and builds one URL per item parameter or a single attachment URL. GetURLNames takes its prefix
 * from the first of those URLs and its names from the last segment of each.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LanneTra.Utils
{
    public class URLHelper     
    {       
        public static string GetURLNames(string URL, out List<string> names)
        {
            List<string> urlList = URLHelper.GetFullURLs(URL);
            string commonPath;
            if (URL.Contains("&page=attach"))
            {
                commonPath = urlList[0].Substring(0, urlList[0].LastIndexOf(("/Attachments/")));
            }
            else
            {
                commonPath = urlList[0].Substring(0, urlList[0].LastIndexOf('/'));
            }

            for (int i = 0; i < urlList.Count; i++)
            {
                int lastIndex = urlList[i].LastIndexOf('/');
                urlList[i] = urlList[i].Substring(lastIndex + 1, urlList[i].Length - lastIndex - 1);
            }

            names = urlList;

            return commonPath;
        }

        public static string GetURLLevel(string URL, int level)
        {
            List<string> sourceUrlList = new List<string>(URL.Split('/'));
            string sourceUrl = "";
            for (int i = 0; i < sourceUrlList.Count; i++)
            {
                if (i < level + 3)
                {
                    sourceUrl += sourceUrlList[i] + '/';
                }
            }

            return sourceUrl;
        }

        /// <summary>
        /// Only text after the last '?' is parsed, and empty pairs as in "a=1&amp;&amp;b=2" are
        /// skipped. Only the text between the first and second '=' becomes a value; a pair with no
        /// '=' makes pair[1] throw IndexOutOfRangeException, and a repeated key makes Add throw
        /// ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetParameters(string URL)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            string parameterString = string.Empty;

            int pos = URL.LastIndexOf('?');
            if (pos != -1)
            {
                parameterString = URL.Substring(pos + 1);
            }
            else
            {
                return parameters;
            }

            string[] pairs = parameterString.Split('&');
            string[] pair;
            foreach (string s in pairs)
            {
                if (s.Length == 0)
                {
                    continue;
                }
                pair = s.Split('=');
                parameters.Add(pair[0], pair[1]);
            }

            return parameters;
        }

        public static List<string> GetFullURLs(string URL)
        {
            List<string> urlList = new List<string>();

            string defaultPageUrl = "";
            int pos = URL.LastIndexOf('?');
            if (pos != -1)
            {
                defaultPageUrl = URL.Substring(0, pos);
            }
            else
            {
                urlList.Add(URL);
                return urlList;
            }

            Dictionary<string, string> parameters = GetParameters(URL);

            if (parameters.Count == 0)
            {
                urlList.Add(URL);
                return urlList;                
            }

            if (parameters.ContainsKey("page") &&
                parameters.ContainsKey("item") &&
                parameters.ContainsKey("att"))
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(defaultPageUrl);
                builder.Append('/');
                builder.Append(parameters["item"]);
                builder.Append("/Attachments/");
                builder.Append(parameters["att"]);

                urlList.Add(builder.ToString());
                return urlList;
            }

            foreach (string key in parameters.Keys)
            {
                if (key.StartsWith("item"))
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append(defaultPageUrl);
                    builder.Append('/');
                    builder.Append(parameters[key]);
                    urlList.Add(builder.ToString());
                }
            }

            if (urlList.Count == 0)
            {
                urlList.Add(defaultPageUrl);
            }

            return urlList;
        }

    }
}
