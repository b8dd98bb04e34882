namespace CommanderControlLib.Wizards.NewWizard.FileSortingWizard
{
    /// <summary>
    /// The image analyzer's page of the file sorting wizard; the wizard keeps a place for it but
    /// shows it on no path.
    /// </summary>
    public class IAPage : BasePage
    {
    }
}
