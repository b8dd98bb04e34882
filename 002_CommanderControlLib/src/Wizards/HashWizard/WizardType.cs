using CommanderControlLib.Wizards.Database;
using CommanderControlLib.Wizards.HashWizard.Elements;
using CommanderControlLib.Wizards.NewWizard;
using LanneTra.Tasks;
using LanneTra.Tasks.Copy;
using System.Drawing.Imaging;
using System.Windows.Forms;
using UtilsLib;
namespace CommanderControlLib.Wizards.HashWizard
{
    /// <summary>
    /// Hash set format the wizard works with; its values are NIST and Wetstone.
    /// </summary>
    public enum WizardType
    {
        NIST,
        Wetstone
    }
}
