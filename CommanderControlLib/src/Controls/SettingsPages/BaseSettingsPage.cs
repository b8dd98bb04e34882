using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommanderControlLib.Controls.SettingsPages
{
    /// <summary>
    /// Базовая страница.
    /// </summary>
    public class BaseSettingsPage : UserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Освобождает занятые ресурсы.
        /// </summary>
        /// <param name="disposing">освобождать управляемые ресурсы - true, иначе - false</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here. Subclasses dispose their own
            // resources.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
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

        /// <summary>
        /// Конструктор.
        /// </summary>
        public BaseSettingsPage()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Заголовок.
        /// </summary>
        public virtual string Title
        {
            get
            {
                // Pages that do not override Title and IconName show "unknown".
                return "unknown";
            }
        }

        /// <summary>
        /// Имя icon.
        /// </summary>
        public virtual string IconName
        {
            get
            {
                return "unknown";
            }
        }

        /// <summary>
        /// Применить изменения.
        /// </summary>
        public virtual void ApplyChanges()
        {

        }
    }
}
