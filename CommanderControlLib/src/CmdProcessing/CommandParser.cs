namespace CommanderControlLib.CmdProcessing
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using UtilsLib.Utills;
    using dorlafen.Framework.File;

    /// <summary>
    /// CommandParser
    /// </summary>
    public class CommandParser
    {
        /// <summary>
        /// Show Splash
        /// </summary>
        private bool showSplash = true;

        /// <summary>
        /// Case path
        /// </summary>
        private string casePath = "";

        /// <summary>
        /// Script file
        /// </summary>
        private string scriptFile = "";

        /// <summary>
        /// User folder
        /// </summary>
        private string userFolder = "";

        /// <summary>
        /// Temp folder
        /// </summary>
        private string tempFolder = "";

        /// <summary>
        /// Filter
        /// </summary>
        private string filter = "";

        /// <summary>
        /// List of files to open
        /// </summary>
        private List<SourceItem> toOpen = new List<SourceItem>();

        /// <summary>
        /// Enable task queue switch
        /// </summary>
        private bool enableTaskQueue = true;

        /// <summary>
        /// Enable types tree update
        /// </summary>
        private bool enableTypesTreeUpdate = true;

        /// <summary>
        /// Log indexing switch
        /// </summary>
        private bool logIndexing = false;

        /// <summary>
        /// Extended logs switch
        /// </summary>
        private bool extendedLogs = false;

        /// <summary>
        /// Passive mode switch
        /// </summary>
        private bool passiveMode = false;

        /// <summary>
        /// Is mount folders
        /// </summary>
        private bool isMountFolders = false;

        /// <summary>
        /// Search options
        /// </summary>
        private SearchOptions searchOptions;

        /// <summary>
        /// List of ignored commands
        /// /wait - for not to cause error
        /// </summary>
        private static readonly List<string> ignoreCommands = new List<string>(new string[] { "/wait" });

        /// <summary>
        /// Initializes a new instance of the CommandParser class.
        /// </summary>
        public CommandParser(string command)
        {
            // The whole command line is split here, and its first token is skipped in Parse as the
            // program path. Every switch is applied in the constructor, so the properties are
            // final once it returns.
            this.Parse(BreakCommandLine(command));
        }

        /// <summary>
        /// Parse arguments
        /// </summary>
        /// <param name="args">List of strings</param>
        private void Parse(List<string> args)
        {
            try
            {
                // This starts at 1 because token 0 is the executable path. Later switches
                // overwrite earlier ones of the same kind, because each assignment simply replaces
                // the field.
                for (int i = 1; i < args.Count; i++)
                {
                    CommandOption commandOption = new CommandOption(args[i]);
                    // Switch names are matched case-insensitively here, even when CommandOption
                    // kept their original case.
                    switch (commandOption.Command.ToLower())
                    {
                        case "/w":
                        case "/ini": // not used
                            break;
                        case "/notaskqueue":
                            this.enableTaskQueue = false;
                            break;

                        case "/notypesupdate":
                            this.enableTypesTreeUpdate = false;
                            break;

                        case "/extlogs":
                            this.extendedLogs = true;
                            break;

                        case "/logindexing":
                            this.logIndexing = true;
                            break;

                        case "/ns":
                            this.showSplash = false;
                            break;

                        case "/case": // Project or PROC
                            // A relative case path is resolved against the startup folder first,
                            // and only then taken as given.
                            this.casePath = NameChecker.PathCombine(Application.StartupPath, commandOption.CommandParameter);
                            if (!File.Exists(this.casePath))
                            {
                                this.casePath = commandOption.CommandParameter;
                                if (!File.Exists(this.casePath))
                                {
                                    this.DisplayWarning("WrongCmdCase", commandOption.CommandParameter);
                                    this.casePath = "";
                                }
                            }

                            break;
                        case "/r":
                            // The order is the reverse of /case: the path is tried as given first,
                            // then relative to the startup folder.
                            this.scriptFile = commandOption.CommandParameter;
                            if (!File.Exists(this.scriptFile))
                            {
                                this.scriptFile = NameChecker.PathCombine(Application.StartupPath, this.scriptFile);
                            }

                            if (!File.Exists(this.scriptFile))
                            {
                                this.DisplayWarning("WrongCmdScriptFile", commandOption.CommandParameter);
                                this.scriptFile = "";
                            }

                            break;

                        case "/f":
                            // The filter is parsed when SearchOptions is first read: its SearchInfo
                            // reads the model's config, which the model gets after the command line.
                            this.filter = commandOption.CommandParameter;
                            break;

                        case "/user":
                            if (Directory.Exists(commandOption.CommandParameter))
                            {
                                this.userFolder = commandOption.CommandParameter;
                                // /user fills the temp folder only if no /temp came earlier.
                                // "/temp=X /user=Y" keeps X, while "/user=Y /temp=X" ends with X
                                // overwriting Y.
                                if (this.tempFolder.Length == 0)
                                {
                                    this.tempFolder = this.userFolder; // temp folder is the same
                                }
                            }
                            else
                            {
                                this.DisplayWarning("WrongCmdUserFolder", commandOption.CommandParameter);
                            }

                            break;

                        case "/temp":
                            if (Directory.Exists(commandOption.CommandParameter))
                            {
                                this.tempFolder = commandOption.CommandParameter;
                            }
                            else
                            {
                                this.DisplayWarning("WrongCmdTempFolder", commandOption.CommandParameter);
                            }

                            break;

                        case "/noask":
                            this.passiveMode = true;
                            break;

                        case "/mountfolders":
                            this.isMountFolders = true;
                            break;

                        default:
                            this.NonCommandProcessing(commandOption);
                            break;
                    }
                    
                }
            }
            catch (System.Exception ex)
            {
                // Any exception stops the loop, so the tokens after the failing one are never
                // processed.
                this.DisplayWarning("CmdProcessError", ex.Message);
            }
        }

        /// <summary>
        /// Break command line
        /// </summary>
        /// <param name="command">string</param>
        /// <returns>List of strings</returns>
        public static List<string> BreakCommandLine(string command)
        {
            List<string> parsedCommand = new List<string>();
            StringBuilder currentStr = new StringBuilder();
            bool inQuotes = false;
            int quoteLength = 0;
            char currChar;

            // quoteLength counts open quoted stretches. It goes up on a quote followed by a
            // non-space and down, not below 0, on a quote followed by a space. A space splits only
            // when the count is 0.
            foreach (char c in command)
            {
                currChar = c;
                switch (currChar)
                {
                    case ' ':
                        if (inQuotes)
                        {
                            if (quoteLength > 0)
                            {
                                quoteLength--;
                            }

                            inQuotes = false;
                        }

                        if (quoteLength != 0)
                        {
                            currentStr.Append(currChar);
                        }
                        else
                        {
                            // Two spaces in a row add an empty token. NonCommandProcessing drops
                            // it because its trimmed name is empty.
                            parsedCommand.Add(currentStr.ToString());
                            currentStr = currentStr.Remove(0, currentStr.Length);
                        }

                        break;

                    case '"':
                        // This only marks that the next character decides whether the quote opens
                        // or closes a stretch.
                        inQuotes = true;
                        currentStr.Append(currChar);
                        break;

                    default:
                        currentStr.Append(currChar);
                        if (inQuotes)
                        {
                            quoteLength++;
                            inQuotes = false;
                        }

                        break;
                }
            }

            // A trailing token has no following space to flush it, so it is added here. A trailing
            // space adds nothing more.
            if (currentStr.Length > 0)
            {
                parsedCommand.Add(currentStr.ToString());
            }

            return parsedCommand;
        }

        /// <summary>
        /// Non-command processing
        /// </summary>
        /// <param name="commandOption">CommandOption</param>
        private void NonCommandProcessing(CommandOption commandOption)
        {
            // This check is case-sensitive on Command, which keeps its original case only for
            // name=value tokens.
            if (ignoreCommands.Contains(commandOption.Command))
            {
                return;
            }

            // Any other token starting with '/' is reported and skipped, unless it names an existing
            // file or folder of this machine.
            if (commandOption.Command.StartsWith("/") && !File.Exists(commandOption.Command) && !Directory.Exists(commandOption.Command))
            {
                // Unknown command
                this.DisplayWarning("UnknownCmd", commandOption.Command);
                return;
            }

            // Quotes kept by BreakCommandLine are removed here before the name is used as a path.
            string fileName = commandOption.Command.Trim('"');
            if (fileName.Length == 0)
            {
                return;
            }

            // A .cemx name sets the case path, replacing any /case given before it. A later one
            // replaces it again.
            if (fileName.EndsWith(".cemx", StringComparison.OrdinalIgnoreCase))
            {
                // only single Project file can be specified
                if (File.Exists(fileName))
                {
                    this.casePath = fileName;
                }
                else
                {
                    // Unlike /case, a missing file gives no warning here. The path is left as
                    // typed, so CasePath may point to a file that does not exist.
                    this.casePath = NameChecker.PathCombine(Application.StartupPath, fileName);
                    if (!File.Exists(this.casePath))
                    {
                        this.casePath = fileName;
                    }
                }
            }
            else
            {
                // other files are code files
                bool unconditional = false;
                // This is reached only when fileName is non-empty, so index 0 exists. A leading
                // '+' marks the file to be opened unconditionally. For example, +a.cs becomes a.cs
                // with the flag set.
                if (fileName[0] == '+')
                {
                    unconditional = true;
                    fileName = fileName.Substring(1); // strip "+"
                }

                this.toOpen.Add(new SourceItem(fileName, unconditional));
            }
        }

        /// <summary>
        /// Display warning
        /// </summary>
        /// <param name="msgCode">string</param>
        /// <param name="parameter">string</param>
        private void DisplayWarning(string msgCode, string parameter)
        {
            // The message text comes from the resource table by code, and parameter fills its {0}
            // placeholder.
            MessageBox.Show(string.Format(Common.ResourceManager.GetMessage(msgCode), parameter),
                            Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Command option
        /// </summary>
        private class CommandOption
        {
            /// <summary>
            /// Command option
            /// </summary>
            private string command = "";

            /// <summary>
            /// Command parameter option
            /// </summary>
            private string commandParameter = "";

            /// <summary>
            /// Initializes a new instance of the CommandOption class.
            /// </summary>
            public CommandOption(string parameter)
            {
                // A token with no '=' becomes a bare command with an empty parameter, lowercased
                // when it is a switch: a path keeps its case, which the file systems of Mono tell
                // apart, as does a token that names an existing file or folder of this machine. A
                // token with more than one '=' triggers a warning and leaves Command empty, so Parse
                // passes it to NonCommandProcessing, which returns on the empty name.
                string[] parameters = parameter.Split(new char[] { '=' });
                if (parameters.GetLength(0) == 1)
                {
                    this.command = parameters[0].StartsWith("/") && !File.Exists(parameters[0]) && !Directory.Exists(parameters[0]) ? parameters[0].ToLower() : parameters[0];
                }
                else if (parameters.GetLength(0) == 2)
                {
                    // The name is kept in its original case here. Parse lowercases it for
                    // matching, but the ignore and unknown-command checks see it as given.
                    this.command = parameters[0];
                    // A value starting with a quote loses its first and last characters. For
                    // example, ="C:\a b.cemx" gives C:\a b.cemx. A value of just one character is
                    // taken as it is.
                    if (parameters[1].Length > 1 && parameters[1][0] == '"')
                    {
                        // Quotes in values are necessary to avoid spaces-related problems
                        this.commandParameter = parameters[1].Substring(1, parameters[1].Length - 2);
                    }
                    else
                    {
                        this.commandParameter = parameters[1];
                    }
                }
                else
                {
                    MessageBox.Show(
                        string.Format(Common.ResourceManager.GetMessage("WrongCmdParameter"), parameter),
                        Common.ResourceManager.GetHeader("Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            /// <summary>
            /// Gets command
            /// </summary>
            public string Command
            {
                get
                {
                    return this.command;
                }
            }

            /// <summary>
            /// Gets command parameter
            /// </summary>
            public string CommandParameter
            {
                get
                {
                    return this.commandParameter;
                }
            }
        }

        /// <summary>
        /// Gets enable task queue switch
        /// </summary>
        public bool EnableTaskQueue
        {
            get { return this.enableTaskQueue; }
        }


        /// <summary>
        /// Gets enable types tree update switch
        /// </summary>        
        public bool EnableTypesTreeUpdate
        {
            get { return this.enableTypesTreeUpdate; }
        }

        /// <summary>
        /// Gets log indexing switch
        /// </summary>
        public bool LogIndexing
        {
            get { return this.logIndexing; }
        }

        /// <summary>
        /// Gets extended logs switch
        /// </summary>
        public bool ExtendedLogs
        {
            get { return this.extendedLogs; }
        }

        /// <summary>
        /// Gets a value indicating whether show splash switch
        /// </summary>
        public bool ShowSplash
        {
            get { return this.showSplash; }
        }

        /// <summary>
        /// Gets passive mode switch
        /// </summary>
        public bool PassiveMode
        {
            get { return this.passiveMode; }
        }

        /// <summary>
        /// Gets case path
        /// </summary>
        public string CasePath
        {
            get { return this.casePath; }
        }

        /// <summary>
        /// Gets script file
        /// </summary>
        public string ScriptFile
        {
            get { return this.scriptFile; }
        }

        /// <summary>
        /// Gets filter
        /// </summary>
        public string Filter
        {
            get { return this.filter; }
        }

        /// <summary>
        /// Gets user folder
        /// </summary>
        public string UserFolder
        {
            get { return this.userFolder; }
        }

        /// <summary>
        /// Gets temp folder
        /// </summary>
        public string TempFolder
        {
            get { return this.tempFolder; }
        }

        /// <summary>
        /// Gets is mount folders
        /// </summary>
        public bool IsMountFolders
        {
            get { return this.isMountFolders; }
        }
        /// <summary>
        /// Gets list of files to open
        /// </summary>
        public List<SourceItem> ToOpen
        {
            get { return this.toOpen; }
        }

        /// <summary>
        /// Gets search options
        /// </summary>
        public SearchOptions SearchOptions
        {
            get
            {
                // An empty /f= keeps the filter empty and leaves SearchOptions null, so callers
                // must handle null. A filter that fails to parse is warned of once, and what was
                // parsed of it is kept.
                if (this.searchOptions == null && this.filter.Length > 0)
                {
                    this.searchOptions = new SearchOptions();
                    try
                    {
                        this.searchOptions.ParseSearchOptions(this.filter);
                    }
                    catch (System.Exception ex)
                    {
                        this.DisplayWarning("CmdProcessError", ex.Message);
                    }
                }

                return this.searchOptions;
            }
        }
    }
}
