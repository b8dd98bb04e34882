/*
 * Supplies localized strings and embedded assets from this assembly. Four .NET resource managers
 * are built: message and header tables for the chosen language and for English. A lookup tries the
 * chosen language, then English, then returns the key itself. The constructor also reads locale
 * and encoding lists from embedded text files. When the ANSI code page is not 1252, it places the
 * matching code page name first among the default encodings. The class also exposes report XSLT
 * and template streams and a few fixed strings.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Globalization;

namespace LanneTra.Resources
{
    public class ResourceManager : dorlafen.Interfaces.Gui.IResourceManager
    {
        /// <summary>
        /// Prefix that starts every embedded resource name read here: the table base names, the
        /// locale list and the encoding list.
        /// </summary>
        private const String root = "LanneTra.Resources.";

        private const String nistUrl = "http://www.vendor-tools.example\\downloads\\foch.exe";
        private const String wetstoneUrl = "https://register.vendor-tools.example/";
        private const String nistPath = "NIST(FOCH)\\NIST.nst";
        private const String wetstonePath = "WetStone Gargoyle Database\\WetStone.wts";

        private System.Resources.ResourceManager currentMessageResources;
        private System.Resources.ResourceManager currentHeaderResources;
        private System.Resources.ResourceManager nativeMessageResources;
        private System.Resources.ResourceManager nativeHeaderResources;
        private Language curLang;
        private String currentEncName = null;

        private Assembly assembly;

        public ResourceManager()
            : this(Language.EN)
        {
        }


        /// <summary>
        /// Base names are root, prefix and language, e.g. Language.EN gives
        /// "LanneTra.Resources.MessageResources_EN". For EN the current and English managers share
        /// a base name.
        /// </summary>
        public ResourceManager(Language language)
        {
            this.curLang = language;

            this.assembly = Assembly.GetExecutingAssembly();

            const String messageResources = "MessageResources_";
            const String headerResources = "HeaderResources_";
            nativeMessageResources = new System.Resources.ResourceManager(root + messageResources + "EN", this.assembly);
            nativeHeaderResources = new System.Resources.ResourceManager(root + headerResources + "EN", this.assembly);
            currentMessageResources = new System.Resources.ResourceManager(root + messageResources + this.curLang.ToString(), this.assembly);
            currentHeaderResources = new System.Resources.ResourceManager(root + headerResources + this.curLang.ToString(), this.assembly);

            // Both text files must exist as embedded resources. LoadResourcesFromStream drops
            // lines that start with "#" and keeps every other line, blank ones included.
            using (Stream localeStream = assembly.GetManifestResourceStream(root + "Locales.txt"))
            {
                this.locales = LoadResourcesFromStream(localeStream);
            }

            using (Stream paginationStream = assembly.GetManifestResourceStream(root + "Encodings.txt"))
            {
                this.encodings = LoadResourcesFromStream(paginationStream);
            }
            // Example: with ANSI code page 1251, encName is "CP1251". If any line of the encodings
            // list begins with that text, currentEncName becomes "CP1251" and the default
            // encodings become CP1251, ASCII, UTF-16, UTF-32. With code page 1252, or with no
            // matching line, currentEncName stays null and the defaults stay as they are.
            int codePage = CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
            if (codePage != 1252)
            {
                String encName = "CP" + CultureInfo.CurrentCulture.TextInfo.ANSICodePage.ToString();
                foreach (String encoding in this.encodings)
                {
                    if (encoding.StartsWith(encName))
                    {
                        this.currentEncName = encName;
                        break;
                    }
                }
                if (currentEncName != null)
                {
                    // This works because field initializers, defaultEncodings among them, run
                    // before the constructor body. The name stored is the short "CP" form, not the
                    // full line that matched.
                    this.defaultEncodings.Insert(0, currentEncName);
                }
            }
        }

        /// <summary>
        /// A missing key falls back to English and then to the key text itself, so callers get
        /// readable text rather than null. Any exception, for example a missing resource table,
        /// also returns the key.
        /// </summary>
        public String GetMessage(String name)
        {
            try
            {
                String message = currentMessageResources.GetString(name);
                if (message == null)
                {
                    message = nativeMessageResources.GetString(name);
                }
                if (message == null)
                {
                    return name;
                }
                return message;
            }
            catch
            {
                return name;
            }
        }

        /// <summary>
        /// Uses the same three-step lookup as GetMessage, over the two header tables.
        /// </summary>
        public String GetHeader(String name)
        {
            try
            {
                String message = currentHeaderResources.GetString(name);
                if (message == null)
                {
                    message = nativeHeaderResources.GetString(name);
                }
                if (message == null)
                {
                    return name;
                }
                return message;
            }
            catch
            {
                return name;
            }
        }

        /// <summary>
        /// Keys get the "EMX_" prefix. GetMessage catches its own errors and returns its argument
        /// on a miss, so an unknown name comes back with the prefix, e.g. "EMX_Title".
        /// </summary>
        public String GetMessageExt(String name)
        {
            try
            {
                return GetMessage("EMX_" + name);
            }
            catch
            {
                return name;
            }
        }

        public String GetHeaderExt(String name)
        {
            try
            {
                return GetHeader("EMX_" + name);
            }
            catch
            {
                return name;
            }
        }


        /// <summary>
        /// Reads only the current-language header table for the current culture; English entries
        /// are not merged in. The prefix is stripped from returned keys, so with prefix
        /// "Properties.EXT." the entry "Properties.EXT.file_size" is returned under "file_size".
        /// </summary>
        public Dictionary<String, String> GetAllHeaders(String prefics)
        {
            Dictionary<String, String> values = new Dictionary<string, string>();
            IDictionaryEnumerator enumerator = currentHeaderResources.GetResourceSet(CultureInfo.CurrentCulture, true, true).GetEnumerator();
            while (enumerator.MoveNext())
            {
                String message = enumerator.Key as String;
                if (message != null && message.StartsWith(prefics))
                {
                    values.Add(message.Substring(prefics.Length), enumerator.Value as String);
                }
            }
            return values;
        }

        /// <summary>
        /// Disposing the reader also closes the stream passed in.
        /// </summary>
        private List<String> LoadResourcesFromStream(Stream stream)
        {
            List<String> result = new List<string>();
            using (StreamReader reader = new StreamReader(stream))
            {
                String lastLine = null;
                while ((lastLine = reader.ReadLine()) != null)
                {
                    if (!lastLine.StartsWith("#"))
                    {
                        result.Add(lastLine);
                    }
                }
            }
            return result;
        }

        List<String> locales = new List<string>();
        public System.Collections.Generic.IEnumerable<string> GetLocales()
        {
            return this.locales;
        }

        List<String> encodings = new List<string>();
        /// <summary>
        /// Built-in default encoding list; the constructor may insert the local code page name at
        /// index 0.
        /// </summary>
        List<String> defaultEncodings = new List<string>(new[] { "ASCII", "UTF-16", "UTF-32" });
        public System.Collections.Generic.IEnumerable<string> GetEncodings()
        {
            return this.encodings;
        }

        public String[] GetDefaultLocales()
        {
            return new[] { "en(English)" };
        }
        public String[] GetDefaultEncodings()
        {
            // Returns a new array on each call, so callers can change it without affecting the
            // stored list.
            return defaultEncodings.ToArray();
        }

        public Stream GetReportStream(string name)
        {
            // The XSLT name is used as given, while template names get ".txt" added;
            // GetManifestResourceStream returns null when no embedded resource has that name.
            return this.assembly.GetManifestResourceStream("LanneTra.Reports.XSLT." + name);
        }
        public Stream GetReportTemplateStream(string name)
        {
            return this.assembly.GetManifestResourceStream("LanneTra.Reports.Templates." + name + ".txt");
        }

        public string CurrentEncName
        {
            get
            {
                return this.currentEncName;
            }
        }

        /// <summary>
        /// The setter applies to all four tables so that the fallback lookups match case the same
        /// way; the getter reads only the current-language message table.
        /// </summary>
        public bool IgnoreCase
        {
            get
            {
                return currentMessageResources.IgnoreCase;
            }
            set
            {
                this.currentMessageResources.IgnoreCase = value;
                this.nativeMessageResources.IgnoreCase = value;
                this.currentHeaderResources.IgnoreCase = value;
                this.nativeHeaderResources.IgnoreCase = value;
            }
        }

        public Language CurrentLanguage
        {
            get
            {
                return this.curLang;
            }
        }
        public Assembly Assembly
        {
            get
            {
                return this.assembly;
            }
        }

        /// <summary>
        /// This and the following three properties just return the constants declared at the top of
        /// the class.
        /// </summary>
        public String NistUrl
        {
            get
            {
                return nistUrl;
            }
        }
        public String WetstoneUrl
        {
            get
            {
                return wetstoneUrl;
            }
        }
        public String NistPath
        {
            get
            {
                return nistPath;
            }
        }
        public String WetstonePath
        {
            get
            {
                return wetstonePath;
            }
        }
    }
}
