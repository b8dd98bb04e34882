using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using CommanderControlLib.Printing;
using LanneTra.NodesLogic;

namespace CommanderControlLib.Forms
{
    /// <summary>
    /// Prints the messages with the chosen settings: opens on the print dialog when print is set,
    /// on the page setup dialog before the preview when setup is set, else on the preview. The
    /// dialog result is OK once the messages went to the printer from the print dialog.
    /// </summary>
    public class PrintPreviewForm : PrintPreviewDialog
    {
        private INodeCollection messages;
        private PrintSettings settings;
        private bool print;
        private bool setup;
        private MailMessagePrinter printer;
        private PrintDocument document = new PrintDocument();

        public PrintPreviewForm(INodeCollection messages, PrintSettings settings, bool print, bool setup)
        {
            this.messages = messages;
            this.settings = settings;
            this.print = print;
            this.setup = setup;
            this.Icon = Common.ImageKeeper.GetIcon("print");
            // every print run starts from the first message with a printer of its own
            document.BeginPrint += delegate
            {
                DisposePrinter();
                printer = new MailMessagePrinter(this.messages, this.settings);
            };
            document.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                e.HasMorePages = !printer.OnNextPage(e);
            };
            document.EndPrint += delegate { DisposePrinter(); };
            this.Document = document;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (print)
            {
                using (PrintDialog dialog = new PrintDialog())
                {
                    dialog.Document = document;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        document.Print();
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        DialogResult = DialogResult.Cancel;
                    }
                }
                return;
            }
            if (setup)
            {
                using (PageSetupDialog dialog = new PageSetupDialog())
                {
                    dialog.Document = document;
                    dialog.ShowDialog(this);
                }
            }
            base.OnLoad(e);
        }

        private void DisposePrinter()
        {
            if (printer != null)
            {
                printer.Dispose();
                printer = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposePrinter();
                document.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
