namespace UtilsLib.PropertyUtils
{
    /// <summary>
    /// Handles the reading or writing of a property value in a PropertyBag.
    /// </summary>
    public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
}
