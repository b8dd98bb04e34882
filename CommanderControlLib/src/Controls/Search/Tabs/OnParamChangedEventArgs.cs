using System;

namespace CommanderControlLib.Controls.Search.Tabs
{
    /// <summary>
    /// Arguments of ParamChanged: the control that changed and its new value
    /// </summary>
    public class OnParamChangedEventArgs : EventArgs
    {
        private object caller;
        private object newData;

        public OnParamChangedEventArgs(object caller, object newData)
        {
            this.caller = caller;
            this.newData = newData;
        }

        public object Caller
        {
            get { return caller; }
        }

        public object NewData
        {
            get { return newData; }
        }
    }
}
