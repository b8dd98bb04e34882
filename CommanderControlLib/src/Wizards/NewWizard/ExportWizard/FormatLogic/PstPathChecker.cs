namespace CommanderControlLib.Wizards.NewWizard.ExportWizard.FormatLogic
{
    /// <summary>
    /// A Pst export goes to one ".pst" file, or to a folder of them.
    /// </summary>
    public class PstPathChecker : SingleFilePathChecker
    {
        public PstPathChecker()
            : base(".pst")
        {
        }
    }
}
