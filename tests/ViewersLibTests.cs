/*
 * Checks that UniViewCtl shows RTF data through its RTF viewer, raises LoadFileCompleted once, and
 * returns to ViewerType.None when cleared.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using ViewersLib.Controls;
using ViewersLib.Generic;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The viewer host that a file's content view rests on.
    /// </summary>
    public class ViewersLibTests
    {
        [Fact]
        public void UniViewShowsRtfThroughItsViewerAndClearsBackToNone()
        {
            using (Form form = new Form())
            {
                UniViewCtl view = new UniViewCtl();
                form.Controls.Add(view);
                // The form's controls are created before ShowData is called, so the viewer is
                // built on a control that already has its handle.
                form.CreateControl();
                int completed = 0;
                // Counting the events shows that a single load raises LoadFileCompleted exactly
                // once.
                view.LoadFileCompleted += delegate(UniViewCtl sender, IViewer viewer) { completed++; };

                byte[] rtf = Encoding.ASCII.GetBytes(@"{\rtf1\ansi Evidence text\par}");
                view.ShowData(new MemoryStream(rtf), ViewerType.Rtf);

                Assert.Equal(ViewerType.Rtf, view.InternalViewerType);
                Assert.Equal(1, completed);

                // Clear drops the inner viewer, so the reported type goes back to None.
                view.Clear();
                Assert.Equal(ViewerType.None, view.InternalViewerType);
            }
        }
    }
}
