namespace LanneTra.NodesLogic
{
    /// <summary>
    /// A parameter handed to every IURLConvertor; convertors tell the kinds apart by type.
    /// </summary>
    public interface IURLConvertorParameter
    {
    }
}
