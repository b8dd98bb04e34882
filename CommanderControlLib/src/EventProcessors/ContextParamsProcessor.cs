/*
 * Subscribes to prompts raised by the shared Common.Model and answers each one. It fills a
 * parameter object from Common.Config defaults and then, unless the raising context or this
 * processor is passive, shows a settings or message dialog owned by parentForm. Each Model_
 * handler runs on whatever thread raises the event. When InvokeRequired is true, it marshals to
 * its Inv_ counterpart through Control.Invoke. It reads the outcome back from an ObjectRef
 * wrapper, from a parameter instance the form receives, or from a bool return. Hook must run
 * before any prompt is answered, and Unhook removes the same handlers; for the database and NTFS
 * settings, a cancelled dialog turns the answer into null.
 */
using System;
using System.Collections.Generic;
using LanneTra;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.PluginContexts;
using LanneTra.NodesLogic;
using System.Windows.Forms;
using CommanderControlLib.Forms;
using UtilsLib.Generic;

namespace CommanderControlLib.EventProcessors
{
    /// <summary>
    /// Answers the model's prompts for mail database, image, NTFS and registry settings by showing
    /// dialogs on the parent form's UI thread. When this processor or the event's context is
    /// passive, the handlers return the configured defaults without prompting.
    /// </summary>
    public class ContextParamsProcessor : IEventProcessor
    {
        /// <summary>
        /// Owner of every dialog shown here, and the control used both to test InvokeRequired and
        /// to Invoke work onto its thread.
        /// </summary>
        Form parentForm;
        /// <summary>
        /// ORed with the raising context's PassiveMode in every handler: when either is true, no
        /// dialog appears and the handler answers with defaults or a fixed choice.
        /// </summary>
        bool passiveMode = false;
        public ContextParamsProcessor(Form parentForm)
            : this(parentForm, false)
        {
        }

        public ContextParamsProcessor(Form parentForm, bool passiveMode)
        {
            this.parentForm = parentForm;
            this.passiveMode = passiveMode;
        }

        /// <summary>
        /// Can be changed while hooked, because each handler reads the field at the moment its
        /// event arrives.
        /// </summary>
        public bool PassiveMode
        {
            get { return passiveMode; }
            set { passiveMode = value; }
        }

        public void Hook()
        {
            // Common.Model is shared, so calling Hook twice subscribes every handler twice and
            // each prompt would then be answered twice.
            Common.Model.GetEDBParams += new NEMXContext.GetEDBParamsDelegate(Model_GetEDBParams);
            Common.Model.GetNSFParams += new NEMXContext.GetNSFParamsDelegate(Model_GetNSFParams);
            Common.Model.GetGroupWiseParams += new NEMXContext.GetGroupWiseParamsDelegate(Model_GetGroupWiseParams);
            Common.Model.GetPSTParams += new NEMXContext.GetPSTParamsDelegate(Model_GetPSTParams);
            Common.Model.BaseCorrupted += new NEMXContext.BaseCorruptedDelegate(Model_BaseCorrupted);
            Common.Model.GetImageParams += new ImageContext.GetImageParamsDelegate(Model_GetImageParams);
            Common.Model.WrongArchivePassword += new ImageContext.WrongArchivePasswordDelegate(Model_WrongArchivePassword);
            // The ApproveFailedItems subscription shares this line with the NTFS one, so both are
            // added together.
            Common.Model.GetNTFSParams += new ImageContext.GetNTFSParamsDelegateEx(Model_GetNTFSParams);            Common.Model.ApproveFailedItems += new RegistrySkipContext.ApproveFailedItemsDelegate(Model_ApproveFailedItems);
            Common.Model.NTFSLogFileChanged += new NTFSLogFileChangedDelegate(Model_NTFSLogFileChanged);
        }

        public void Unhook()
        {
            // Removal works with new delegate instances because delegates compare equal by target
            // and method; each -= removes one matching subscription.
            Common.Model.GetEDBParams -= new NEMXContext.GetEDBParamsDelegate(Model_GetEDBParams);
            Common.Model.GetNSFParams -= new NEMXContext.GetNSFParamsDelegate(Model_GetNSFParams);
            Common.Model.GetGroupWiseParams -= new NEMXContext.GetGroupWiseParamsDelegate(Model_GetGroupWiseParams);
            Common.Model.GetPSTParams -= new NEMXContext.GetPSTParamsDelegate(Model_GetPSTParams);
            Common.Model.BaseCorrupted -= new NEMXContext.BaseCorruptedDelegate(Model_BaseCorrupted);
            Common.Model.GetImageParams -= new ImageContext.GetImageParamsDelegate(Model_GetImageParams);
            Common.Model.WrongArchivePassword -= new ImageContext.WrongArchivePasswordDelegate(Model_WrongArchivePassword);
            Common.Model.GetNTFSParams -= new ImageContext.GetNTFSParamsDelegateEx(Model_GetNTFSParams);
            Common.Model.ApproveFailedItems -= new RegistrySkipContext.ApproveFailedItemsDelegate(Model_ApproveFailedItems);
            Common.Model.NTFSLogFileChanged -= new NTFSLogFileChangedDelegate(Model_NTFSLogFileChanged);
        }

        #region Database Image params
        /// <summary>
        /// Invoke passes its arguments as an object array, which can't carry an out parameter, so
        /// the dialog step receives an ObjectRef and the answer is read back from its Value.
        /// </summary>
        private delegate void GetEDBParamsDelegate2(NEMXContext nemxContext, string dbPath, int version, ObjectRef<NEMXContext.EDBParams> param);
        void Model_GetEDBParams(NEMXContext nemxContext, string dbPath, int version, out NEMXContext.EDBParams param)
        {
            // Assigned first so the out parameter is definitely set even if a thread abort ends
            // the method early.
            param = null;
            // Only ThreadAbortException is caught, and the runtime raises it again at the end of
            // the catch; any other exception goes back to the model that raised the event.
            try
            {
                ObjectRef<NEMXContext.EDBParams> p = new ObjectRef<NEMXContext.EDBParams>(new NEMXContext.EDBParams());
                // These defaults are the whole answer in passive mode, and the starting values the
                // form shows otherwise.
                NEMXSettings currentNEMXSettings = Common.Config.NEMXSettings;
                p.Value.rawMode = currentNEMXSettings.RawMode;
                p.Value.checkLogicalStructure = currentNEMXSettings.EDBCheckLogicalStructure;
                p.Value.ignoreDatabaseSignature = currentNEMXSettings.EDBIgnoreSignature;
                p.Value.messageRetrivingLimit = currentNEMXSettings.EDBMessLimit;
                // The setting is widened to long, the type of the limit field.
                p.Value.messageRetrivingLimitValue = (long)currentNEMXSettings.EDBMessLimitValue;
                p.Value.skipPagesWithWrongCheckSup = currentNEMXSettings.EDBSkipPages;
                if (!nemxContext.PassiveMode && !passiveMode)
                {
                    // From a worker thread Invoke blocks until the dialog closes, so p.Value is
                    // final when it is read below.
                    if (parentForm.InvokeRequired)
                        parentForm.Invoke(new GetEDBParamsDelegate2( Inv_Model_GetEDBParams), nemxContext, dbPath, version, p);
                    else
                        Inv_Model_GetEDBParams(nemxContext, dbPath, version, p);
                }
                // Null if the dialog was cancelled; otherwise the filled object, including when
                // the dialog was skipped or failed inside the dialog step.
                param = p.Value;
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        /// <summary>
        /// Runs on the UI thread and reports its outcome only through param.Value.
        /// </summary>
        private void Inv_Model_GetEDBParams(NEMXContext nemxContext, string dbpath, int version, ObjectRef<NEMXContext.EDBParams> param)
        {
            try
            {
                // The version is copied into the parameters here, so only the dialog path sets it.
                param.Value.version = version;
                NEMXDatabaseSettingsForm form = new NEMXDatabaseSettingsForm(param.Value, dbpath, nemxContext.UserContext);
                // Any result but OK, including closing the form, makes the caller return null.
                if (form.ShowDialog(parentForm) != DialogResult.OK)
                    param.Value = null;
            }
            catch (Exception ex)
            {
                // Failures while building or showing the form are reported and swallowed, leaving
                // Value as the defaults, so the model continues with them.
                Common.ExplorerManager.OnProcessException(ex);
            }
        }


        private delegate void GetGWParamsDelegate2(NEMXContext nemxContext, ObjectRef<NEMXContext.GroupWiseParams> param);
        /// <summary>
        /// Same pattern as the EDB handler, with GroupWise defaults taken from the NEMX settings.
        /// </summary>
        void Model_GetGroupWiseParams(NEMXContext nemxContext, out NEMXContext.GroupWiseParams param)
        {
            param = null;
            try
            {
                ObjectRef<NEMXContext.GroupWiseParams> p = new ObjectRef<NEMXContext.GroupWiseParams>(new NEMXContext.GroupWiseParams());
                NEMXSettings currentNEMXSettings = Common.Config.NEMXSettings;
                p.Value.rawMode = currentNEMXSettings.RawMode;
                p.Value.mapGroupwiseMessageId = currentNEMXSettings.GroupWiseMap;
                p.Value.populateBothSendAndRecieved = currentNEMXSettings.GroupWisePopulateBothSendAndRecieved;
                p.Value.createHtmlBody = currentNEMXSettings.GroupWiseCreateHtmlBody;
                if (!nemxContext.PassiveMode && !passiveMode)
                {
                    if (parentForm.InvokeRequired)
                        parentForm.Invoke(new GetGWParamsDelegate2(Inv_Model_GetGroupWiseParams), nemxContext, p);
                    else
                        Inv_Model_GetGroupWiseParams(nemxContext, p);
                }
                param = p.Value;
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        private void Inv_Model_GetGroupWiseParams(NEMXContext nemxContext, ObjectRef<NEMXContext.GroupWiseParams> param)
        {
            try
            {
                // Value is only replaced on cancel, so whatever the form does to this object is
                // what the caller returns.
                NEMXDatabaseSettingsForm form = new NEMXDatabaseSettingsForm(param.Value, nemxContext.UserContext);
                if (form.ShowDialog(parentForm) != DialogResult.OK)
                    param.Value = null;
                
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }


        private delegate void GetPSTParamsDelegate2(NEMXContext nemxContext, ObjectRef<NEMXContext.PSTParams> param);
        /// <summary>
        /// Same pattern again, with PST defaults: raw mode and the scan-deleted-messages setting.
        /// </summary>
        void Model_GetPSTParams(NEMXContext nemxContext, out NEMXContext.PSTParams param)
        {
            param = null;
            try
            {
                ObjectRef<NEMXContext.PSTParams> p = new ObjectRef<NEMXContext.PSTParams>(new NEMXContext.PSTParams());
                NEMXSettings currentNEMXSettings = Common.Config.NEMXSettings;
                p.Value.rawMode = currentNEMXSettings.RawMode;
                p.Value.scanDeletedMessages = currentNEMXSettings.PSTScanDeletedMessages;
                if (!nemxContext.PassiveMode && !passiveMode)
                {
                    if (parentForm.InvokeRequired)
                        parentForm.Invoke(new GetPSTParamsDelegate2(Inv_Model_GetPSTParams), nemxContext, p);
                    else
                        Inv_Model_GetPSTParams(nemxContext, p);
                }
                param = p.Value;
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        /// <summary>
        /// An exception here keeps the defaults in param.Value instead of nulling them.
        /// </summary>
        private void Inv_Model_GetPSTParams(NEMXContext nemxContext, ObjectRef<NEMXContext.PSTParams> param)
        {
            try
            {
                NEMXDatabaseSettingsForm form = new NEMXDatabaseSettingsForm(param.Value, nemxContext.UserContext);
                if (form.ShowDialog(parentForm) != DialogResult.OK)
                    param.Value = null;
                
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }


        /// <summary>
        /// Returns bool because NSF parameters are passed without a wrapper, so a cancel has to be
        /// signalled by the return value.
        /// </summary>
        private delegate bool GetNSFParamsDelegate2(NEMXContext nemxContext, NEMXContext.NSFParams param);
        void Model_GetNSFParams(NEMXContext nemxContext, bool isNewNSF, bool encrypted, out NEMXContext.NSFParams param)
        {
            // Created before the try, so the out parameter is non-null unless the dialog is
            // cancelled.
            param = new NEMXContext.NSFParams();
            try
            {
                NEMXSettings currentNEMXSettings = Common.Config.NEMXSettings;
                param.rawMode = currentNEMXSettings.RawMode;
                param.userNameForUnreadNotes = currentNEMXSettings.NSFUserName;
                param.createMissingView = currentNEMXSettings.NSFCreateMisView;
                param.removeDatabaseQouteLimitation = currentNEMXSettings.NSFRemoveDBQuotaLimit;
                param.useLNSDates = currentNEMXSettings.NSFUseLotus;
                // User ID and password start empty, and stay empty in passive mode.
                param.userId = "";
                param.password = "";
                param.encrypted = encrypted;
                param.isNewNsf = isNewNSF;
                if (!nemxContext.PassiveMode && !passiveMode)
                {
                    if (parentForm.InvokeRequired)
                    {
                        // Invoke returns the delegate's bool boxed as object, hence the cast;
                        // false means the dialog was cancelled, and the caller then gets null.
                        if((bool)parentForm.Invoke(new GetNSFParamsDelegate2(Inv_Model_GetNSFParams), nemxContext, param) == false)
                            param = null;
                    }
                    else
                        if (Inv_Model_GetNSFParams(nemxContext, param) == false)
                            param = null;
                }
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        /// <summary>
        /// The form is given the same instance the caller returns.
        /// </summary>
        private bool Inv_Model_GetNSFParams(NEMXContext nemxContext, NEMXContext.NSFParams param)
        {
            try
            {
                NEMXDatabaseSettingsForm form = new NEMXDatabaseSettingsForm(param, nemxContext.UserContext);
                if (form.ShowDialog(parentForm) != DialogResult.OK)
                    return  false;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
            // Reached after OK and also after a caught exception, so a failed dialog still hands
            // the defaults back.
            return true;
        }

        /// <summary>
        /// Unlike the other Model_ handlers, this one catches and reports every exception, not only
        /// thread aborts. It also stays silent once the user has turned off ShowCorruptedWarning.
        /// </summary>
        void Model_BaseCorrupted(NEMXContext nemxContext, string name)
        {
            try
            {
                // Reads the PassiveMode property, which returns the same field the other handlers
                // test directly.
                if (!nemxContext.PassiveMode && !PassiveMode &&
                    Common.Config.NEMXSettings.ShowCorruptedWarning)
                {
                    if (parentForm.InvokeRequired)
                        parentForm.Invoke(new NEMXContext.BaseCorruptedDelegate(Inv_Model_BaseCorrupted), nemxContext, name);
                    else
                        Inv_Model_BaseCorrupted(nemxContext, name);
                }
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        private void Inv_Model_BaseCorrupted(NEMXContext nemxContext, string name)
        {
            try
            {
                string messageText;
                // A non-empty name selects the first warning text and an empty one the second;
                // both are formatted with name as {0} and the context URL as {1}. A null name
                // throws and is reported by the catch below.
                if (name.Length > 0)
                    messageText = Common.ResourceManager.GetMessage("BaseCorruptedWarning1");
                else
                    messageText = Common.ResourceManager.GetMessage("BaseCorruptedWarning2");
                CustomMessageBoxForm currForm = new CustomMessageBoxForm(
                    String.Format(messageText, name, nemxContext.URL));
                // The dialog result isn't used; only the checkbox state matters afterwards.
                currForm.ShowDialog(parentForm);

                // The checkbox state is assigned back through the setter. Unticking it sets
                // ShowCorruptedWarning to false, so later corrupted bases raise no warning.
                NEMXSettings newSettings = Common.Config.NEMXSettings;
                newSettings.ShowCorruptedWarning = currForm.ShowThisMessageAgain;
                Common.Config.NEMXSettings = newSettings;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion

        #region Images params
        /// <summary>
        /// Image parameters are passed directly, so the password is set on the instance the model
        /// already holds.
        /// </summary>
        private delegate void GetImageParamsDelegate2(ImageContext imageContext, ImageContext.ImageParams param);
        void Model_GetImageParams(ImageContext imageContext, out ImageContext.ImageParams param)
        {
            // The password starts empty, which is what the model gets in passive mode, on cancel,
            // or after a failure.
            param = new ImageContext.ImageParams();
            param.password = "";
            try
            {
                if (!imageContext.PassiveMode && !passiveMode)
                {
                    if (parentForm.InvokeRequired)
                        parentForm.Invoke(new GetImageParamsDelegate2( Inv_Model_GetImageParams), imageContext, param);
                    else
                       Inv_Model_GetImageParams(imageContext, param);
                }
                
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        private void Inv_Model_GetImageParams(ImageContext imageContext, ImageContext.ImageParams param)
        {
            try
            {
                PasswordForm form = new PasswordForm();
                // Only OK copies the typed text; any other result leaves the empty password.
                if (form.ShowDialog(parentForm) == DialogResult.OK)
                    param.password = form.textBoxPass.Text;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }


        /// <summary>
        /// Shows a warning only; nothing is returned to the model.
        /// </summary>
        void Model_WrongArchivePassword(ImageContext imageContext)
        {
            try
            {
                if (!imageContext.PassiveMode && !passiveMode)
                {
                    if (parentForm.InvokeRequired)
                        parentForm.Invoke(new ImageContext.WrongArchivePasswordDelegate(Inv_Model_WrongArchivePassword), imageContext);
                    else
                        Inv_Model_WrongArchivePassword(imageContext);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        private void Inv_Model_WrongArchivePassword(ImageContext imageContext)
        {
            try
            {
                // Owned by parentForm so the message box stays above the main window.
                MessageBox.Show(parentForm, Common.ResourceManager.GetMessage("WrongArchivePassword"),
                    Common.ResourceManager.GetHeader("Warning"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }


        /// <summary>
        /// This event's delegate already takes an ObjectRef, so the same delegate type is reused
        /// for Invoke.
        /// </summary>
        void Model_GetNTFSParams(ImageContext imageContext, ObjectRef<ImageContext.NTFSParams> param, bool forFolder)
        {
            try
            {
                // Passive mode answers with the configured NTFS settings; otherwise the form
                // starts from them.
                param.Value = Common.Config.NTFSParams;
                if (!imageContext.PassiveMode && !passiveMode)
                {
                    if (parentForm.InvokeRequired)
                        parentForm.Invoke(new ImageContext.GetNTFSParamsDelegateEx(Inv_Model_GetNTFSParams), imageContext, param, forFolder);
                    else
                        Inv_Model_GetNTFSParams(imageContext, param, forFolder);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        /// <summary>
        /// The form edits Value in place. A non-OK result sets Value to null.
        /// </summary>
        private void Inv_Model_GetNTFSParams(ImageContext imageContext, ObjectRef<ImageContext.NTFSParams> param, bool forFolder)
        {
            try
            {
                // forFolder is passed through to the form unchanged.
                NTFSSettingsForm form = new NTFSSettingsForm(param.Value, imageContext.UserContext, forFolder);
                if (form.ShowDialog(parentForm) != DialogResult.OK)
                    param.Value = null;
                
            }
            catch (Exception ex)
            {
                // An exception leaves Value as the configured settings, not null.
                Common.ExplorerManager.OnProcessException(ex);
            }
        }


        void Model_NTFSLogFileChanged(ImageContext imageContext, INode node, ObjectRef<DeletedFileReSearching> selection)
        {
            try
            {
                // In passive mode (context or processor) it chooses Yes (search again) without
                // asking.
                if (imageContext.PassiveMode || passiveMode)
                {
                    selection.Value = DeletedFileReSearching.Yes;
                }
                else 
                {
                    // Invoke blocks, so selection.Value is set before this handler returns to the
                    // model.
                    if (parentForm.InvokeRequired)
                        parentForm.Invoke(new NTFSLogFileChangedDelegate(Inv_Model_NTFSLogFileChanged), imageContext, node, selection);
                    else
                        Inv_Model_NTFSLogFileChanged(imageContext, node, selection);
                }
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        private void Inv_Model_NTFSLogFileChanged(ImageContext imageContext,
            INode node, ObjectRef<DeletedFileReSearching> selection)
        {
            try
            {
                // If the form throws, selection keeps whatever value the model put in it.
                NTFSLogFileChangedForm form = new NTFSLogFileChangedForm();
                DialogResult result = form.ShowDialog(parentForm);
                // Yes searches again and No maps to Cancel (no search). Any other result, including
                // closing the form, maps to No (the stored data is tried).
                if (result == DialogResult.Yes)
                    selection.Value = DeletedFileReSearching.Yes;
                else if (result == DialogResult.No)
                    selection.Value = DeletedFileReSearching.Cancel;
                else
                    selection.Value = DeletedFileReSearching.No;
            }
            catch (Exception ex)
            {
                Common.ExplorerManager.OnProcessException(ex);
            }
        }

        /// <summary>
        /// The model reads its answer from approvedFailedItems, which this handler only appends to.
        /// </summary>
        void Model_ApproveFailedItems(RegistrySkipContext registrySkipContext,
            List<LanneTra.NativeWrappers.SkipItemInfo> failedItems,
            List<LanneTra.NativeWrappers.SkipItemInfo> approvedFailedItems)
        {
            try
            {
                // In passive mode (context or processor) it returns without prompting, leaving the
                // approved list unchanged.
                if (registrySkipContext.PassiveMode || passiveMode)
                    return;
                // Invoke blocks until the list dialog closes, so the appended items are present
                // when the model continues.
                if (parentForm.InvokeRequired)
                    parentForm.Invoke(new RegistrySkipContext.ApproveFailedItemsDelegate(Inv_Model_ApproveFailedItems), 
                        registrySkipContext, failedItems, approvedFailedItems);
                else
                    Inv_Model_ApproveFailedItems(registrySkipContext, failedItems, approvedFailedItems);
            }
            catch (System.Threading.ThreadAbortException) { }
        }

        private void Inv_Model_ApproveFailedItems(RegistrySkipContext registrySkipContext,
            List<LanneTra.NativeWrappers.SkipItemInfo> failedItems,
            List<LanneTra.NativeWrappers.SkipItemInfo> approvedFailedItems)
        {
            try
            {
                // An empty list returns before any dialog, so approvedFailedItems stays as it was.
                if (failedItems.Count < 1)
                    return;
                Dictionary<string, List<LanneTra.NativeWrappers.SkipItemInfo>> failedItemsDic = new Dictionary<string, List<LanneTra.NativeWrappers.SkipItemInfo>>();
                // All failed items go under the first item's EvidenceName, so the dialog sees a
                // single group even if items carry other evidence names.
                failedItemsDic.Add(failedItems[0].EvidenceName, failedItems);
                SkipList skipFilesForm = new SkipList(failedItemsDic, failedItems[0].EvidenceName, false);
                // The dialog result is ignored; whatever SkipInfo holds afterwards is taken as
                // approved.
                skipFilesForm.ShowDialog(parentForm);
                failedItemsDic = skipFilesForm.SkipInfo;
                // Every item in every list of SkipInfo is appended, and entries already in
                // approvedFailedItems remain. For example, one key holding two items adds two
                // items.
                foreach (KeyValuePair<string, List<SkipItemInfo>> x in failedItemsDic)
                {
                    foreach (SkipItemInfo y in x.Value)
                        approvedFailedItems.Add(y);
                }
            }
            catch (Exception ex)
            {
                // If the dialog throws before the loop, nothing is appended and the model sees the
                // list unchanged.
                Common.ExplorerManager.OnProcessException(ex);
            }
        }
        #endregion        
    }
}
