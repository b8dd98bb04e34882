/*
 * States a search wizard task can report: source scanning, preparing and running, then a done,
 * error or warning outcome.
 */
using System.Windows.Forms;
using CommanderControlLib.Wizards.NewWizard;
using LanneTra.Tasks.Storage;

namespace CommanderControlLib.Wizards.SearchWizard
{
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
