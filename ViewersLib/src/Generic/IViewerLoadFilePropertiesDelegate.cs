namespace ViewersLib.Generic
{
	public delegate void IViewerLoadFilePropertiesDelegate(IViewer sender, FilePropertiesEventArgs e);
}
