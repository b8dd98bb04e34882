/*
 * Lists the two wizard kinds that the hash wizard code can choose between.
 */
using LanneTra.Tasks;
using System.Drawing.Imaging;
using System.Windows.Forms;
using UtilsLib;
namespace CommanderControlLib.Wizards.HashWizard
{
    public enum WizardType
    {
        NIST,
        Wetstone
    }
}
