/*
 * Shows the contents of a selected node in a dockable panel that wraps one shared universal viewer
 * control. View picks a viewer type from the node's detected types, opens the node's file stream,
 * detects a text encoding for text views, and passes the stream to the viewer. The panel keeps
 * that stream until the node changes, the view is cleared or the active case closes. Property sets
 * reported by the viewer are stored on storage file nodes and announced to the explorer on the UI
 * thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static CommanderControlLib.Common;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

using SessionsWrapper;
using StorageNode = LanneTra.NodesLogic.StorageNode;
using WeifenLuo.WinFormsUI.Docking;
using System.Text;
using ViewersLib;
using ViewersLib.Controls;
using ViewersLib.Generic;

namespace CommanderControlLib.Controls
{
    public class FileViewerControl : DockContent, IDockViewer
    {
        /// <summary>
        /// Adapts the viewer library's IGuiManager to this application's image, string resource and
        /// exception services, so UniViewCtl reaches them through one interface.
        /// </summary>
        private class GuiManagerBridge : IGuiManager
        {
            #region IGuiManager Members
            public System.Drawing.Image GetImage(string name)
            {
                return ImageKeeper.GetImage(name);
            }

            public string GetString(string name)
            {
                return ResourceManager.GetHeader(name);
            }

            public void ProcessException(Exception ex)
            {
                GuiManager.ProcessException(ex);
            }
            #endregion
        }

        /// <summary>
        /// Static because the uniViewerControl field initializer runs before the constructor and
        /// cannot reference instance members; every panel shares this bridge.
        /// </summary>
        private static GuiManagerBridge guiManager = new GuiManagerBridge();
        private UniViewCtl uniViewerControl = new UniViewCtl(guiManager);

        public FileViewerControl()
        {
            InitializeComponent();

            TabText = ResourceManager.GetHeader("FileViewerControl.Title");
            Icon = ImageKeeper.GetIcon("fileviewer");
            // XOR toggles the Document flag rather than setting it, so the result depends on the
            // inherited default of DockAreas.
            DockAreas ^= DockAreas.Document;
            BackColor = System.Drawing.SystemColors.Window;
            CloseButton = false;

            uniViewerControl.Dock = DockStyle.Fill;

            Common.Model.ActiveCaseClosing +=
                new LanneTra.Model.CaseDelegate(Model_ActiveCaseClosing);

            uniViewerControl.LoadFileProperties +=
                new UniViewCtl.LoadFilePropertiesDelegate(uniViewerControl_LoadFileProperties);

            Common.SetCommonFormOptions(this);
        }

        /// <summary>
        /// The node last shown successfully; View compares against it to skip redundant work.
        /// </summary>
        private INode currentNode;
        /// <summary>
        /// The stream opened for the current view, owned by this panel and disposed whenever the
        /// node changes or the active case closes.
        /// </summary>
        private IStream currStream;

        /// <summary>
        /// Only the stream is released here; currentNode is left unchanged.
        /// </summary>
        private void Model_ActiveCaseClosing(LanneTra.Model.Case _case)
        {
            if (currStream != null)
            {
                currStream.Dispose();
                currStream = null;
            }
        }

        /// <summary>
        /// Returns true when the node is shown, cleared (null) or already current. Returns false
        /// when no viewer type matches or any step throws, and currentNode is then reset to null.
        /// </summary>
        public bool View(INode node)
        {
            bool b = true;

            try
            {
                // Asking for the node already current does nothing and returns true.
                if (currentNode != node)
                {
                    // The previous stream is released first, even if the new node later fails to
                    // display.
                    if (currStream != null)
                    {
                        currStream.Dispose();
                        currStream = null;
                    }

                    if (node == null)
                    {
                        uniViewerControl.Clear();
                    }

                    // A disposed node skips display, yet b stays true, so it still becomes
                    // currentNode.
                    if (node != null && !node.IsDisposed)
                    {
                        ViewerType vt = DetectViewerType(node);
                        if (vt != ViewerType.None)
                        {
                            SetActiveControl(uniViewerControl);

                            // The cast assumes a node with a detected viewer type implements
                            // IFileStreamNode; a failed cast is caught below and View returns
                            // false.
                            currStream = ((IFileStreamNode)node).GetFileStream();
                            Encoding enc = null;
                            if (vt == ViewerType.Txt)
                            {
                                // A separate random-access stream is used for detection and
                                // disposed when the block ends, while currStream stays open for
                                // the viewer.
                                using (RandomStreamWrapper rs = ((IFileStreamNode)node).GetFileRandomStream())
                                {
                                    string encoding = ((StorageNode)node).Connection.StreamDetectorManager.DetectEncoding(rs);
                                    if (!String.IsNullOrEmpty(encoding))
                                    {
                                        // An encoding name the platform does not know is ignored
                                        // so the fallback below applies.
                                        try
                                        {
                                            enc = Encoding.GetEncoding(encoding);
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    // Empty detection or an unknown name both fall back to
                                    // Encoding.Default; non-text viewer types pass a null
                                    // encoding.
                                    if (enc == null)
                                        enc = Encoding.Default;
                                }
                            }
                            
                            uniViewerControl.ShowData(currStream.CsStream, vt, enc, node);
                            b = true;
                        }
                        else
                        {
                            b = false;
                        }
                    }

                    if (b)
                    {
                        currentNode = node;
                    }
                    else
                    {
                        // On failure the viewer is cleared so content from the previous node is
                        // not left visible.
                        uniViewerControl.Clear();
                        currentNode = null;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as a failed cast or a viewer error, ends here; on this path
                // the viewer is not cleared.
                currentNode = null;
                b = false;
            }

            return b;
        }

        /// <summary>
        /// The viewer may raise this off the UI thread; Invoke reruns the same handler
        /// synchronously on the UI thread. Only the first property set per name is stored, but the
        /// explorer is notified every time.
        /// </summary>
        private void uniViewerControl_LoadFileProperties(UniViewCtl sender, IViewer viewer, FilePropertiesEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new UniViewCtl.LoadFilePropertiesDelegate(uniViewerControl_LoadFileProperties),
                        new object[] { sender, viewer, e });
                return;
            }

            try
            {
                LanneTra.Nodes.Storage.StorageFileNode node = e.Context as LanneTra.Nodes.Storage.StorageFileNode;
                if (node != null)
                {
                    if (!node.AdvancedPropertyBags.ContainsKey(e.PropertiesName))
                    {
                        node.AdvancedPropertyBags.Add(e.PropertiesName, e.FileProperties);
                    }

                    ExplorerManager.OnFileAdvancedPropertiesDetected(node);
                }
            }
            catch (Exception ex)
            {
                GuiManager.ProcessException(ex);
            }
        }

        private void SetActiveControl(Control control)
        {
            // Swaps only when the control is not already the first child; Clear removes every
            // other child.
            if (Controls.Count == 0 || Controls[0] != control)
            {
                try
                {
                    this.SuspendLayout();

                    this.Controls.Clear();
                    this.Controls.Add(control);
                }
                finally
                {
                    // In finally so layout is resumed even if Add throws.
                    this.ResumeLayout(true);
                }
            }
        }

        /// <summary>
        /// Only the first entry of Types is mapped, e.g. types {3, 7} use 3; None results when the
        /// node is not detecting, not yet detected, or has no types.
        /// </summary>
        private static ViewerType DetectViewerType(INode node)
        {
            IDetectingNode dn = node as IDetectingNode;

            if (dn != null && dn.IsDetected)
            {
                foreach (int i in dn.Types)
                {
                    return ViewFactory.GetDetectedViewerType(i);
                }
            }

            return ViewerType.None;
        }

        /// <summary>
        /// Null after a failed View or before any node was shown.
        /// </summary>
        public INode CurrentNode
        {
            get
            {
                return currentNode;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Releases the designer container before the base class disposes the docking content.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
