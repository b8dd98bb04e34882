/*
 * Gives the GUI assembly one static access point to services held by CommanderControlLib.Common
 * and by the main model. The static constructor copies three references once, while Model,
 * ResourceManager and ExplorerManager are read through again on every access.
 */
using LanneTra.Model;
using LanneTra.Resources;
using CommanderControlLib.Managers;

namespace P2CGui
{
    class Common
    {
        /// <summary>
        /// Runs before any member is first used, so the copied references hold the library's values
        /// at that moment; later reassignment on the library side is not seen here.
        /// </summary>
        static Common()
        {
            guiManager = CommanderControlLib.Common.GuiManager;
            imageKeeper = CommanderControlLib.Common.ImageKeeper;
            config = CommanderControlLib.Common.Config;
        }

        private static CommanderControlLib.IConfig config;

        private static dorlafen.Interfaces.Gui.IGuiManager guiManager;
        public static dorlafen.Interfaces.Gui.IGuiManager GuiManager
        {
            get { return guiManager; }
        }

        private static CommanderControlLib.IImageKeeper imageKeeper;
        public static CommanderControlLib.IImageKeeper ImageKeeper
        {
            get { return imageKeeper; }
        }

        public static CommanderControlLib.IConfig Config
        {
            get { return config; }
        }

        public static Model Model
        {
            get { return LanneTra.Model.Model.MainModel; }
        }

        public static ResourceManager ResourceManager
        {
            get { return LanneTra.Model.Model.MainModel.ResourceManager; }
        }

        public static ExplorerManager ExplorerManager
        {
            get { return CommanderControlLib.Common.ExplorerManager; }
        }
        internal static void TestActiveXLibraries()
        {
            try
            {
                // Creating and destroying a tooltip checks whether the VXP ActiveX library can be
                // used; any failure clears LoadedVXPLib, and success leaves the flag untouched.
                VXPLibrary.VXPTooltipClass tooltip = new VXPLibrary.VXPTooltipClass();
                tooltip.Destroy();
            }
            catch
            {
                CommanderControlLib.Common.LoadedVXPLib = false;
            }
        }
    }
}
