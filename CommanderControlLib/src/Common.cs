/*
 * Holds process-wide static services for the library's GUI (image keeper, explorer manager, config
 * and an IGuiManager adapter over them) plus helpers for forms. The style helpers walk a control
 * tree recursively to apply the configured colors, a font family and a size scaled by
 * Config.FontSize read as a percentage. Other helpers wire Ctrl+A select-all into text boxes and
 * fill control captions from resources. Model and ResourceManager are read from
 * LanneTra.Model.Model.MainModel on every access, so that model must exist before either is used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using CommanderControlLib.Images;
using CommanderControlLib.Managers;

using dorlafen.Interfaces.Gui;

namespace CommanderControlLib {
	public class Common {
		#region Fields and Ctor
		/// <summary>
		/// A new GUID is appended when the class initializes, so the name differs on every process
		/// start.
		/// </summary>
		private static readonly string appInstanceMutexName = "AppInst" + Guid.NewGuid().ToString();

		private static readonly IImageKeeper imageKeeper = new ImageKeeper();
		private static readonly ExplorerManager explorerManager = new ExplorerManager();
		private static readonly IConfig config = new ConfigImpl();
        private static readonly GuiManagerImpl guiManager = new GuiManagerImpl();

		private static bool loadedVXPLib = true;

		/// <summary>
		/// Matches hex digits with optional surrounding whitespace; because of the star, empty or
		/// blank input also matches and no length is enforced.
		/// </summary>
		private static readonly Regex reMd5 = new Regex(@"^\s*[0-9a-fA-F]*\s*$");

        private static readonly List<Type> skipFontControls = new List<Type>();
		#endregion
		#region Static methods and properties
        /// <summary>
        /// Exposes the static image keeper and resource manager through IGuiManager and routes
        /// exceptions to the shared explorer manager's OnProcessException.
        /// </summary>
        public class GuiManagerImpl : IGuiManager {
            public IImageKeeper ImageKeeper
            {
                get { return Common.ImageKeeper; }
            }

            public IResourceManager ResourceManager
            {
                get { return Common.ResourceManager; }
            }

            public void ProcessException(Exception ex)
            {
                Common.explorerManager.OnProcessException(ex);
            }
        }

		/// <summary>
		/// Only TextBox controls get the handler; any other control is left as is, and calling this
		/// twice on one box attaches the handler twice.
		/// </summary>
		public static void InitializeCtrlA(Control control) {
			if(control is TextBox) {
				control.KeyDown += CtrlA_KeyDown;
			}
		}
		private static void CtrlA_KeyDown(object sender, KeyEventArgs e) {
			if(e.Control && e.KeyCode == Keys.A && sender is TextBox) {
				((TextBox)sender).SelectAll();
			}
		}

		public static void InitializeCtrlA(Control[] controls) {
			foreach(Control control in controls) {
				InitializeCtrlA(control);
			}
		}
		/// <summary>
		/// The resource key is the prefix joined to the control's Name, e.g. prefix "Dlg." and
		/// control "btnOk" look up "Dlg.btnOk".
		/// </summary>
		internal static void GetHeaderFromResources(string prefics, params Control[] controls) {
			foreach(Control control in controls) {
				control.Text = Common.ResourceManager.GetHeader(prefics + control.Name);
			}
		}


		public static string AppInstanceMutexName {
			get { return appInstanceMutexName; }
		}
		public static bool LoadedVXPLib {
			get { return loadedVXPLib; }
			set { loadedVXPLib = value; }
		}
		public static Icon ProductIcon {
			get { return Common.ImageKeeper.GetIcon("emx_app"); }
		}

		public static IImageKeeper ImageKeeper {
			get { return imageKeeper; }
		}
		public static ExplorerManager ExplorerManager {
			get { return explorerManager; }
		}
		internal static LanneTra.Model.Model Model {
			get { return LanneTra.Model.Model.MainModel; }
		}
		public static LanneTra.Resources.ResourceManager ResourceManager {
			get { return Model.ResourceManager; }
		}
		public static IConfig Config {
			get { return config; }
		}
		internal static Regex ReMD5 {
			get { return reMd5; }
		}

        public static IGuiManager GuiManager {
            get { return guiManager; }
        }
        #region Common Forms

        /// <summary>
        /// Only descendants are changed, not the passed control itself, and each child's current
        /// font is scaled, so repeated calls compound: at 125, 8.25 becomes 10.3125, then
        /// 12.890625.
        /// </summary>
        public static void SetCommonFontSizeAndColorOptions(Control control) {
            foreach (Control c in control.Controls) {
                c.BackColor = Config.DefaultBackgroundColor;
                c.ForeColor = Config.DefaultItemColor;
                // The int cast drops any fraction of FontSize before it is turned into a factor,
                // e.g. 125 gives 1.25.
                c.Font = Common.UpdateFont(c.Font, (int)Common.Config.FontSize / 100.0f);
                SetCommonFontSizeAndColorOptions(c);
            }
        }

        /// <summary>
        /// Children are handled before the control itself, and the root is included.
        /// </summary>
        public static void SetCommonFontSizeOptions(Control control) {
            foreach (Control c in control.Controls)
                SetCommonFontSizeOptions(c);
            // Resetting to an 8.25 base before scaling makes repeated calls give the same size,
            // e.g. FontSize 120 always yields 9.9.
            Font f = new Font(control.Font.Name, 8.25f, control.Font.Style, control.Font.Unit, control.Font.GdiCharSet, control.Font.GdiVerticalFont);
            {
                float factor = (int)Common.Config.FontSize / 100.0f;
                control.Font = Common.UpdateFont(f, factor);
            }
        }
        /// <summary>
        /// Unlike the font-and-color helper, this one also recolors the root control.
        /// </summary>
        public static void SetCommonColorOptions(Control control) {
            control.BackColor = Config.DefaultBackgroundColor;
            control.ForeColor = Config.DefaultItemColor;

            foreach (Control c in control.Controls)
                SetCommonColorOptions(c);
        }
        public static void SetCommonFormOptions(Control control) {
            foreach (Control c in control.Controls) {
                bool skip = false;
                // IsSubclassOf is false for the listed type itself, so only derived types are
                // skipped, and a skipped control's whole subtree is left untouched.
                foreach (Type t in skipFontControls) {
                    if (c.GetType().IsSubclassOf(t)) {
                        skip = true;
                        break;
                    }
                }
                if (!skip) {
                    // DateTimePickers are switched to Custom format so that the configured
                    // DateTimeFormat string is used.
                    if (c is DateTimePicker) {
                        DateTimePicker dtp = (DateTimePicker)c as DateTimePicker;
                        dtp.Format = DateTimePickerFormat.Custom;
                        dtp.CustomFormat = Common.Config.DateTimeFormat;
                    }
                    Font f = c.Font;
                    // Only the family changes to the configured default; size, style and unit of
                    // the existing font are kept.
                    c.Font = new Font(Common.config.DefaultFont.Name, f.Size, f.Style, f.Unit, f.GdiCharSet, f.GdiVerticalFont);
                    SetCommonFormOptions(c);
                }
            }
        }

        /// <summary>
        /// Size is multiplied directly, e.g. 8.25 with factor 1.2 gives 9.9; the other properties
        /// are copied.
        /// </summary>
        public static Font UpdateFont(Font font, float fontFactor) {
            float size = font.Size * fontFactor;
            return new Font(font.Name, size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }

        /// <summary>
        /// Same as the two-argument overload with the factor taken from Config.FontSize.
        /// </summary>
        public static Font UpdateFont(Font font) {
            float size = font.Size * ((int)Common.Config.FontSize / 100.0f);
            return new Font(font.Name, size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }

        #endregion
        #region Common text

        public static string GetApplicationTitle() {
            return ResourceManager.GetHeaderExt("P2Commander.Title");
        }

        public static Image GetApplicationBigImage() {
            return ImageKeeper.GetImage("P2CBig.jpg");
        }
        #endregion
        #endregion
	}
}
