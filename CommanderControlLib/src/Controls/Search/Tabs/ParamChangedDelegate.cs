namespace CommanderControlLib.Controls.Search.Tabs
{
    /// <summary>
    /// Raised by a search tab when one of its parameters changes
    /// </summary>
    public delegate void ParamChangedDelegate(object caller, OnParamChangedEventArgs e);
}
