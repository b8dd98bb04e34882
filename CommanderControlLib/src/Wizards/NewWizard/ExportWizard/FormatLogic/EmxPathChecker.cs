namespace CommanderControlLib.Wizards.NewWizard.ExportWizard.FormatLogic
{
    /// <summary>
    /// An Emx export goes to one ".pmx" file, or to a folder of them.
    /// </summary>
    public class EmxPathChecker : SingleFilePathChecker
    {
        public EmxPathChecker()
            : base(".pmx")
        {
        }
    }
}
