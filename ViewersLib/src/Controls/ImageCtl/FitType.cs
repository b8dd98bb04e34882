namespace ViewersLib.Controls.ImageCtl
{
	/// <summary>
	/// How ImageViewer sizes the picture: actual size, or zoomed to fit the control's width, its
	/// height, or both.
	/// </summary>
	public enum FitType
	{
		Real,
		Width,
		Height,
		All
	}
}
