/*
 * Maps each export output format to the checker for its output path. Get looks the format up in a
 * table that is built once, when the class is first used.
 */
using LanneTra.Tasks.Helpers;
using System.Collections.Generic;

namespace CommanderControlLib.Wizards.NewWizard.ExportWizard.FormatLogic
{
    public static class PathCheckerFactory
    {
        /// <summary>
        /// Seven formats use MultipleFilePathChecker, but each of them gets its own instance; EMX
        /// and PST have dedicated checkers.
        /// </summary>
        private static Dictionary<ExportOutputFormat, IPathChecker> InitMap() 
        {
            return new Dictionary<ExportOutputFormat, IPathChecker>()
                        {
                            { ExportOutputFormat.EML, new MultipleFilePathChecker() },
                            { ExportOutputFormat.Xml, new MultipleFilePathChecker() },
                            { ExportOutputFormat.Pff, new MultipleFilePathChecker() },
                            { ExportOutputFormat.Txt, new MultipleFilePathChecker() },
                            { ExportOutputFormat.EMX, new EmxPathChecker() },
                            { ExportOutputFormat.PST, new PstPathChecker() },
                            // the engine's other export plugins write a file per item into a folder
                            { ExportOutputFormat.MSG, new MultipleFilePathChecker() },
                            { ExportOutputFormat.MHT, new MultipleFilePathChecker() },
                            { ExportOutputFormat.AttachOnly, new MultipleFilePathChecker() }
                        };
        }

        private static Dictionary<ExportOutputFormat, IPathChecker> map = InitMap();

        /// <summary>
        /// Returns the same instance on every call for a given format; a format missing from the
        /// table throws KeyNotFoundException.
        /// </summary>
        public static IPathChecker Get(ExportOutputFormat format)
        {
            return map[format];
        }
    }
}
