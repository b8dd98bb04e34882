/*
 * Event contract for changes to the deep-enumerate option; handlers receive the new setting as a
 * bool.
 */
namespace CommanderControlLib.Wizards.NewWizard.FileSortingWizard
{
    public interface IDeepEnumerateChangeNotifier
    {
        event OptionChanged DeepEnumerateChanged;
    }

    public delegate void OptionChanged(bool flag);
}
