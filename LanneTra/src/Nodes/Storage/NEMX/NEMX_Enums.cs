namespace LanneTra.Nodes.Storage.NEMX
{
    /// <summary>
    /// Plain is pinned to 0; Unicode is 1, HTML 2 and RTF 3.
    /// </summary>
    public enum BodyType: int
    {
        Plain     = 0,
        Unicode,
        HTML,
        RTF
    }

    public interface NEMX_Reccurencable
    {
        bool         IsRecurence { get; }
    }
}
