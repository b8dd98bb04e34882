/*
 * A settings page that shows display elements with their colors in a grid, plus a font size
 * choice, and writes edits back to Common.Config only when ApplyChanges runs. The constructor
 * fills sourceList with one ColorFontSettingsElement per Elements value not in notP2cSkipList,
 * binds that list to the grid, and subscribes to each row's Update event. A color edit goes
 * through the ElementColor setter, which raises Update, and grid_Update then records the element
 * type in changeList; a font size edit sets fontSizeChanged. ApplyChanges copies only the recorded
 * colors and the font size into Config and raises its change notifications. The Default button
 * rebuilds the rows from built-in colors and marks everything as changed, but the values still
 * wait for ApplyChanges.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Elegant.Grid;
using LanneTra.Model;

namespace CommanderControlLib.Controls.SettingsPages
{
    public partial class ColorFontSettingsPage : CommanderControlLib.Controls.SettingsPages.BaseSettingsPage
    {
        /// <summary>
        /// Element types that FillSourceList leaves out of the grid. Five of the sixteen values are
        /// listed, so the grid shows eleven rows, and ApplyChanges never writes colors for these
        /// five because it only walks sourceList.
        /// </summary>
        private static List<Elements> notP2cSkipList;
        private static List<Elements> chatexSkipList;
        /// <summary>
        /// Runs once for the type before it is first used, so the lists are shared by every page
        /// instance and are filled before any constructor calls FillSourceList.
        /// </summary>
        static ColorFontSettingsPage()
        {
            chatexSkipList = new List<Elements>();
            chatexSkipList.Add(Elements.IndexedItem);
            chatexSkipList.Add(Elements.DeletedItem);
            chatexSkipList.Add(Elements.AddedAfterIndexingItem);
            chatexSkipList.Add(Elements.InvalidExtensionItem);
            chatexSkipList.Add(Elements.EMailDataViewerText);
            chatexSkipList.Add(Elements.MissingItem);

            notP2cSkipList = new List<Elements>();
            notP2cSkipList.Add(Elements.HashedItem);
            notP2cSkipList.Add(Elements.EmbeddedEvidenceItem);
            notP2cSkipList.Add(Elements.CompressedItem);
            notP2cSkipList.Add(Elements.NotAvailableItem);
            notP2cSkipList.Add(Elements.NotExistItem);
        }

        /// <summary>
        /// Rows bound to the grid as its DataSource. buttonDefault_Click clears and refills this
        /// same list object instead of replacing it, so the grid's binding keeps pointing at it and
        /// a ResetBinding is enough to refresh.
        /// </summary>
        private List<ColorFontSettingsElement> sourceList = new List<ColorFontSettingsElement>();
        /// <summary>
        /// Element types whose colors ApplyChanges will write. It is a list, not a set: grid_Update
        /// checks membership before adding, while buttonDefault_Click adds without checking.
        /// Duplicates do no harm because the list is only ever tested with IndexOf.
        /// </summary>
        private List<Elements> changeList = new List<Elements>();
        /// <summary>
        /// Cell style that makes the element name column read-only and draws it with the configured
        /// default font.
        /// </summary>
        private TextCellStyle textCellStyleDisabled;
        /// <summary>
        /// Set once the combo text differs from the configured size, and never cleared in this
        /// class. Choosing the original size again afterwards therefore still rewrites FontSize and
        /// raises the font event on apply.
        /// </summary>
        private bool fontSizeChanged;

        /// <summary>
        /// Every colorable element. FillSourceList walks these in declaration order, which is
        /// therefore the row order in the grid. Both switch statements in this class cover all
        /// sixteen members.
        /// </summary>
        public enum Elements
        {
            DefaultItem,
            DefaultBackground,
            IndexedItem,
            HashedItem,
            DeletedItem,
            EmbeddedEvidenceItem,
            MissingItem,
            CompressedItem,
            AddedAfterIndexingItem,
            InvalidExtensionItem,
            TextViewerText,
            HexViewerText,
            EMailDataViewerText,
            RtfDataViewerText,
            NotAvailableItem,
            NotExistItem
        }

        /// <summary>
        /// One grid row: a localized name, the element type, and a color whose changes are reported
        /// through Update.
        /// </summary>
        public class ColorFontSettingsElement
        {
            private Elements elementType;
            private string elementName;
            private Color elementColor;
            static Dictionary<string, System.Drawing.FontStyle> stringToFontStyle;

            static ColorFontSettingsElement()
            {
                stringToFontStyle = new Dictionary<string, System.Drawing.FontStyle>();
                foreach (System.Drawing.FontStyle fs in Enum.GetValues(typeof(System.Drawing.FontStyle))) {
                    stringToFontStyle.Add(fs.ToString(), fs);
                }
            }

            /// <summary>
            /// Picks the row's localized caption and its starting color. With isDefault true it
            /// uses the built-in color: the system window text and window colors for the two
            /// default entries, and fixed named colors for the rest. Otherwise it uses the value
            /// currently stored in Common.Config. For example, IndexedItem starts as Color.Blue on
            /// reset and as Config.IndexedItemColor on load.
            /// </summary>
            public ColorFontSettingsElement(Elements el, bool isDefault)
            {
                elementType = el;
                switch (el) {
                    case Elements.DefaultItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.DefaultItemName");
                        if (isDefault == true) {
                            elementColor = SystemColors.WindowText;
                        }
                        else {
                            elementColor = Common.Config.DefaultItemColor;
                        }
                        break;
                    case Elements.DefaultBackground:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.DefaultBackgroundName");
                        if (isDefault == true) {
                            elementColor = SystemColors.Window;
                        }
                        else {
                            elementColor = Common.Config.DefaultBackgroundColor;
                        }
                        break;
                    case Elements.IndexedItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.IndexedItemName");
                        if (isDefault == true) {
                            elementColor = Color.Blue;
                        }
                        else {
                            elementColor = Common.Config.IndexedItemColor;
                        }
                        break;
                    case Elements.HashedItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.HashedItemName");
                        if (isDefault == true) {
                            elementColor = Color.Purple;
                        }
                        else {
                            elementColor = Common.Config.HashedItemColor;
                        }
                        break;
                    case Elements.DeletedItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.DeletedItemName");
                        if (isDefault == true) {
                            elementColor = Color.DarkGray;
                        }
                        else {
                            elementColor = Common.Config.DeletedItemColor;
                        }
                        break;
                    case Elements.EmbeddedEvidenceItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.EmbeddedEvidenceItemName");
                        if (isDefault == true) {
                            elementColor = Color.Black;
                        }
                        else {
                            elementColor = Common.Config.EmbeddedEvidenceItemColor;
                        }
                        break;
                    case Elements.MissingItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.MissingItemName");
                        if (isDefault == true) {
                            elementColor = Color.Red;
                        }
                        else {
                            elementColor = Common.Config.MissingItemColor;
                        }
                        break;
                    case Elements.CompressedItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.CompressedItemName");
                        if (isDefault == true) {
                            elementColor = Color.Green;
                        }
                        else {
                            elementColor = Common.Config.CompressedItemColor;
                        }
                        break;
                    case Elements.AddedAfterIndexingItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.AddedAfterIndexingItemName");
                        if (isDefault == true) {
                            elementColor = Color.DarkOrchid;
                        }
                        else {
                            elementColor = Common.Config.AddedAfterIndexingItemColor;
                        }
                        break;
                    case Elements.InvalidExtensionItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.InvalidExtensionItemName");
                        if (isDefault == true) {
                            elementColor = Color.LavenderBlush;
                        }
                        else {
                            elementColor = Common.Config.InvalidExtensionItemColor;
                        }
                        break;
                    case Elements.TextViewerText:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.TextViewerTextName");
                        if (isDefault == true) {
                            elementColor = Color.Black;
                        }
                        else {
                            elementColor = Common.Config.TextViewerTextColor;
                        }
                        break;
                    case Elements.HexViewerText:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.HexViewerTextName");
                        if (isDefault == true) {
                            elementColor = Color.Black;
                        }
                        else {
                            elementColor = Common.Config.HexViewerTextColor;
                        }
                        break;
                    case Elements.EMailDataViewerText:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.EMailDataViewerTextName");
                        if (isDefault == true) {
                            elementColor = Color.Black;
                        }
                        else {
                            elementColor = Common.Config.EMailDataViewerTextColor;
                        }
                        break;
                    case Elements.RtfDataViewerText:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.RtfDataViewerTextName");
                        if (isDefault == true) {
                            elementColor = Color.Black;
                        }
                        else {
                            elementColor = Common.Config.RtfDataViewerTextColor;
                        }
                        break;
                    case Elements.NotAvailableItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.NotAvailableItemColorName");
                        if (isDefault == true) {
                            elementColor = Color.DarkGray;
                        }
                        else {
                            elementColor = Common.Config.NotAvailableItemColor;
                        }
                        break;
                    case Elements.NotExistItem:
                        elementName = Common.ResourceManager.GetHeader("ColorFontSettingsPage.NotExistItemColorName");
                        if (isDefault == true) {
                            elementColor = Color.Red;
                        }
                        else {
                            elementColor = Common.Config.NotExistItemColor;
                        }
                        break;
                }
            }
            /// <summary>
            /// Bound to the first grid column through the string "ElementName" set in the page
            /// constructor, so renaming this property means changing that string too.
            /// </summary>
            public string ElementName
            {
                get
                {
                    return elementName;
                }
                set
                {
                    elementName = value;
                }
            }
            /// <summary>
            /// Bound to the color column through the string "ElementColor", so edits in that column
            /// reach this setter through the binding.
            /// </summary>
            public Color ElementColor
            {
                get
                {
                    return elementColor;
                }
                set
                {
                    // Assigning an equal color does nothing, so leaving the editor without a
                    // change records no change. Update fires before the field is written, so a
                    // handler that reads ElementColor still sees the old color; grid_Update only
                    // reads ElementType and is not affected.
                    if (value != elementColor) {
                        OnUpdate();
                        elementColor = value;
                    }
                }
            }
            public event EventHandler Update;
            /// <summary>
            /// Passes null instead of EventArgs.Empty, so handlers must not dereference the event
            /// args.
            /// </summary>
            private void OnUpdate()
            {
                if (Update != null) {
                    Update(this, null);
                }
            }
            public Elements ElementType
            {
                get
                {
                    return elementType;
                }
            }
        }

        public ColorFontSettingsPage()
        {
            InitializeComponent();

            ElementColumn.HeaderText = Common.ResourceManager.GetHeader("ColorFontSettingsPage.ElementHeader");
            ColorColumn.HeaderText = Common.ResourceManager.GetHeader("ColorFontSettingsPage.ColorHeader");
            labelFontSize.Text = Common.ResourceManager.GetHeader("ColorFontSettingsPage.FontSizeHeader");

            // Attached to ElementColumn with AllowEdit false, matching the column's designer
            // setting AllowEditing false, so element names cannot be edited.
            textCellStyleDisabled = new TextCellStyle();
            textCellStyleDisabled.AllowEdit = false;
            textCellStyleDisabled.TextFont = Common.Config.DefaultFont;
            ElementColumn.CellStyles.AddRange(new Elegant.Grid.CellStyle[] { textCellStyleDisabled });

            //СПИСОК ДЛЯ ВЫВОДА ЭЛЕМЕНТОВ ПО ОПРЕДЕЛЕННОЙ СХЕМЕ
            FillSourceList(false);

            //for font size - localized
            foreach (FontSizeType fsType in Enum.GetValues(typeof(FontSizeType))) {
                // Adds one entry per FontSizeType value in the Name(value%) form. The same
                // formatter produces the text compared in comboBoxFontSize_TextChanged and parsed
                // by StringToFontSize, so all three must agree.
                comboBoxFontSize.Items.Add(FontSizeToString(fsType));
            }
            // The text is set before the TextChanged and SelectedIndexChanged handlers are
            // attached below, so this first selection does not mark the font size as changed.
            comboBoxFontSize.Text = FontSizeToString(Common.Config.FontSize);
            //for font size - localized - end

            ElementColumn.DataPropertyName = "ElementName";
            ColorColumn.DataPropertyName = "ElementColor";

            //ДЛЯ ВЫВОДА СПИСКА
            gridView.DataSource = sourceList;
            // Routes each row's Update event to grid_Update, which is how color edits reach
            // changeList.
            foreach (ColorFontSettingsElement el in sourceList) {
                el.Update += new EventHandler(grid_Update);
            }

            // Entering edit mode as soon as a cell gets focus means a single click opens the color
            // editor.
            gridView.FocusedCellChanged += new CellEventHandler(Grid_FocusedCellChanged);
            gridView.CellEditStarted += new CellEventHandler(Grid_CellEditStarted);

            // Both events go to the same handler, which only compares text and sets a flag, so a
            // second call for the same change is harmless.
            comboBoxFontSize.TextChanged += new EventHandler(comboBoxFontSize_TextChanged);
            // Under Mono a drop-down list raises no TextChanged when its selection changes.
            comboBoxFontSize.SelectedIndexChanged += new EventHandler(comboBoxFontSize_TextChanged);
        }

        /// <summary>
        /// Appends rather than replaces, so sourceList must be empty first: the constructor calls
        /// it on a new list and buttonDefault_Click clears the list beforehand. Each Elements value
        /// gives one row unless it is listed in notP2cSkipList.
        /// </summary>
        private void FillSourceList(bool isDefault)
        {
            foreach (Elements el in Enum.GetValues(typeof(Elements))) {
                if (notP2cSkipList.Contains(el)) {
                    continue;
                }
                sourceList.Add(new ColorFontSettingsElement(el, isDefault));
            }
        }

        /// <summary>
        /// Compares against the formatted text of the stored size, so only a real difference from
        /// Config sets the flag.
        /// </summary>
        private void comboBoxFontSize_TextChanged(object sender, EventArgs e)
        {
            if (comboBoxFontSize.Text != FontSizeToString(Common.Config.FontSize)) {
                fontSizeChanged = true;
            }
        }

        private void Grid_FocusedCellChanged(object sender, CellEventArgs e)
        {
            gridView.EditFocusedCell();
        }
        private void Grid_CellEditStarted(object sender, CellEventArgs e)
        {
            Cell c = e.Cell;
            // A cell with no bound value is not edited.
            if (c.DataValue == null) {
                c.CancelEdit();
            }
            // Exact type comparison: a cell whose runtime type derives from ComboBoxCell does not
            // match, and only an exact ComboBoxCell gets its drop-down button drawn as pressed.
            Type t = c.GetType();
            if (t == typeof(ComboBoxCell)) {
                ComboBoxCell cmbCell = c as ComboBoxCell;
                cmbCell.RightButton.State = Elegant.Grid.ButtonState.Sunken;
            }
        }

        public override string Title
        {
            get { return Common.ResourceManager.GetHeader("ColorFontSettingsPage.Title"); }
        }
        public override string IconName
        {
            // Key of the icon shown for this page. Unlike Title, it is a fixed string and not
            // localized.
            get { return "colors"; }
        }

        /// <summary>
        /// Records the sender's element type at most once. IndexOf returns -1 when the type is
        /// absent, so 0 &gt; -1 lets it in, while a second edit of the same element finds an index
        /// of 0 or more and is skipped. A sender that is not a ColorFontSettingsElement is ignored.
        /// </summary>
        private void grid_Update(object sender, EventArgs e)
        {
            ColorFontSettingsElement el = sender as ColorFontSettingsElement;
            if (el != null) {
                if (0 > changeList.IndexOf(el.ElementType)) {
                    changeList.Add(el.ElementType);
                }
            }
        }

        /// <summary>
        /// Joins the enum name ("G") and its numeric value ("d"). For example, a member Small whose
        /// value were 100 would give Small(100%).
        /// </summary>
        private string FontSizeToString(FontSizeType val)
        {
            return Enum.Format(typeof(FontSizeType), val, "G") + "(" + Enum.Format(typeof(FontSizeType), val, "d") + "%)";
        }
        /// <summary>
        /// Reads the combo's current text and parses everything before the first "(" as a member
        /// name, the reverse of FontSizeToString: Small(100%) gives Small. Text without "(" makes
        /// IndexOf return -1, and Substring then throws. A name that is not a member makes
        /// Enum.Parse throw.
        /// </summary>
        private FontSizeType StringToFontSize(string str)
        {
            int i = comboBoxFontSize.Text.IndexOf("(");
            string fs = comboBoxFontSize.Text.Substring(0, i);
            return (FontSizeType)Enum.Parse(typeof(FontSizeType), fs);
        }

        /// <summary>
        /// Writes each displayed element's color to its own Config property, but only for types in
        /// changeList, so untouched colors keep their stored values.
        /// </summary>
        public override void ApplyChanges()
        {
            foreach (ColorFontSettingsElement el in sourceList) {
                if (0 <= changeList.IndexOf(el.ElementType)) {
                    switch (el.ElementType) {
                        case Elements.DefaultItem:
                            Common.Config.DefaultItemColor = el.ElementColor;
                            break;
                        case Elements.DefaultBackground:
                            Common.Config.DefaultBackgroundColor = el.ElementColor;
                            break;
                        case Elements.IndexedItem:
                            Common.Config.IndexedItemColor = el.ElementColor;
                            break;
                        case Elements.HashedItem:
                            Common.Config.HashedItemColor = el.ElementColor;
                            break;
                        case Elements.DeletedItem:
                            Common.Config.DeletedItemColor = el.ElementColor;
                            break;
                        case Elements.EmbeddedEvidenceItem:
                            Common.Config.EmbeddedEvidenceItemColor = el.ElementColor;
                            break;
                        case Elements.MissingItem:
                            Common.Config.MissingItemColor = el.ElementColor;
                            break;
                        case Elements.CompressedItem:
                            Common.Config.CompressedItemColor = el.ElementColor;
                            break;
                        case Elements.AddedAfterIndexingItem:
                            Common.Config.AddedAfterIndexingItemColor = el.ElementColor;
                            break;
                        case Elements.InvalidExtensionItem:
                            Common.Config.InvalidExtensionItemColor = el.ElementColor;
                            break;
                        case Elements.TextViewerText:
                            Common.Config.TextViewerTextColor = el.ElementColor;
                            break;
                        case Elements.HexViewerText:
                            Common.Config.HexViewerTextColor = el.ElementColor;
                            break;
                        case Elements.EMailDataViewerText:
                            Common.Config.EMailDataViewerTextColor = el.ElementColor;
                            break;
                        case Elements.RtfDataViewerText:
                            Common.Config.RtfDataViewerTextColor = el.ElementColor;
                            break;
                        case Elements.NotAvailableItem:
                            Common.Config.NotAvailableItemColor = el.ElementColor;
                            break;
                        case Elements.NotExistItem:
                            Common.Config.NotExistItemColor = el.ElementColor;
                            break;
                    }

                }
            }
            // The font size is written and announced before colors are announced, and the color
            // notification comes only if at least one type was recorded. Neither changeList nor
            // fontSizeChanged is cleared here, so a second ApplyChanges repeats the same writes
            // and notifications.
            if (fontSizeChanged) {
                Common.Config.FontSize = StringToFontSize(comboBoxFontSize.Text);
                Common.Config.OnFontSizeOptionsChanged();
            }
            if (changeList.Count > 0) {
                Common.Config.OnColorOptionsChanged();
            }
        }

        /// <summary>
        /// Replaces every row with its built-in color and selects Small, but Common.Config changes
        /// only on a later ApplyChanges. Every type goes into changeList and fontSizeChanged is
        /// forced to true, so that apply writes each value even where it equals the stored one.
        /// </summary>
        private void buttonDefault_Click(object sender, EventArgs e)
        {
            sourceList.Clear();
            FillSourceList(true);
            foreach (ColorFontSettingsElement el in sourceList) {
                changeList.Add(el.ElementType);
            }
            fontSizeChanged = true;
            // Setting the text also raises the combo handlers, which at most set the flag that was
            // just set.
            comboBoxFontSize.Text = FontSizeToString(FontSizeType.Small);
            // The grid still holds the same list object, so it is told to read it again instead of
            // being given a new DataSource.
            gridView.ResetBinding();
        }
    }
}
