/*
 * Contract for checking an export path, given whether output is written as separate files.
 */
namespace CommanderControlLib.Wizards.NewWizard.ExportWizard.FormatLogic
{
    public interface IPathChecker
    {
        bool PathCorrect(string path, bool separateFiles);
    }
}
