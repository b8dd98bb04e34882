namespace ViewersLib.Generic
{
	public delegate void IViewerLoadFileCompletedDelegate(IViewer sender);
}
