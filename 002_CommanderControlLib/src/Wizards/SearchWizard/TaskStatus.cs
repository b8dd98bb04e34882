using System.Windows.Forms;
using CommanderControlLib.Wizards.NewWizard;
using LanneTra.Tasks.Attachments;
using LanneTra.Tasks.DuplicateFinder;
using LanneTra.Tasks.FindFiles;

namespace CommanderControlLib.Wizards.SearchWizard
{
    /// <summary>
    /// Stages of a search task; Done, Error and Warning are end states.
    /// </summary>
    internal enum TaskStatus
    {
        SourceScaning,
        Preparing,
        Running,
        Done,
        Error,
        Warning
    }
}
