namespace ViewersLib.Generic
{
	public delegate void IViewerLoadFileStartedDelegate(IViewer sender);
}
