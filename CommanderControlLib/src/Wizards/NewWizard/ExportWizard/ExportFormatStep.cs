/*
 * Callback signature for reporting a changed export output format, passing only the new value.
 */
using CommanderControlLib.Wizards;
using LanneTra.Tasks.Helpers;
using System.Windows.Forms;

namespace CommanderControlLib.Wizards.NewWizard.ExportWizard
{
    public delegate void OutputFormatChangedDelegate(ExportOutputFormat newFormat);
}
