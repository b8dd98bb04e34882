/*
 * Base for task helpers that report progress and errors through two events whose add and remove
 * accessors are synchronized on the instance. The OnUpdate overloads send a change map, or null,
 * to Update subscribers, and OnError forwards an exception to Error subscribers. ChangesToTaskInfo
 * lets a subscriber apply a received change map to a TaskInfo.
 */
using System;
using System.Collections.Generic;

namespace LanneTra.Tasks.Helpers
{
    public abstract class BaseTaskHelper: IDisposable
    {
        #region events

        private UpdateProgressDelagate update = null;
        public event UpdateProgressDelagate Update
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { update += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { update -= value; }
        }

        private ErrorDelegate error = null;
        public event ErrorDelegate Error
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { error += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { error -= value; }
        }

        public void OnUpdate()
        {
            // Passes null as the change map; with no subscribers the call does nothing.
            if (update != null)
                update(null);
        }

        public void OnUpdate(Dictionary<UpdateValue, string> changes)
        {
            if (update != null)
                update(changes);
        }

        public void OnUpdate(UpdateValue key, string val)
        {
            // The one-entry map is built only when someone listens, e.g. (Progress, "42") arrives
            // as a map holding just that pair.
            if (update != null)
            {
                Dictionary<UpdateValue, string> changes = new Dictionary<UpdateValue, string>();
                changes.Add(key, val);
                update(changes);
            }
        }

        public void OnError(Exception ex)
        {
            if (error != null)
                error(ex);
        }

        #endregion

        #region IDisposable Members

        public abstract void Dispose();

        #endregion

        public static void ChangesToTaskInfo(Dictionary<UpdateValue, string> changes, TaskInfo taskInfo)
        {
            foreach (KeyValuePair<UpdateValue, string> pair in changes)
            {
                // Only Source, Destination, Progress and ProgressCount are copied and any other
                // key is ignored; the map must not be null, which OnUpdate() can send.
                switch (pair.Key)
                {
                    case UpdateValue.Source:
                        taskInfo.Source = pair.Value;
                        break;
                    case UpdateValue.Destination:
                        taskInfo.Destination = pair.Value;
                        break;
                    case UpdateValue.Progress:
                        taskInfo.Progress = pair.Value;
                        break;
                    case UpdateValue.ProgressCount:
                        taskInfo.ProgressCount = pair.Value;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
