namespace TarpanViewManager
{
    /// <summary>
    /// indexed_offset is the number of bytes read so far.
    /// </summary>
    public delegate void IndexationProcessDelegate(object sender, long indexed_offset);
}
