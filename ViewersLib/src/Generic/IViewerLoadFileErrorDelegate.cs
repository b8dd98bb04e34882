using System;

namespace ViewersLib.Generic
{
	public delegate void IViewerLoadFileErrorDelegate(IViewer sender, Exception e);
}
