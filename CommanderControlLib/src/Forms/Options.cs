namespace CommanderControlLib.Forms
{
    /// <summary>
    /// The pages an OptionsForm can show, in the order it lists them.
    /// </summary>
    public enum Options
    {
        ColorFont,
        NEMX,
        CodePage,
        Locale
    }
}
