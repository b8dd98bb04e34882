namespace ViewersLib.Generic
{
	/// <summary>
	/// The kinds of viewer ViewFactory.CreateView can make. None means no viewer.
	/// </summary>
	public enum ViewerType
	{
		None,
		Txt,
		Html,
		Rtf,
		Doc,
		Docx,
		Image
	}
}
