using System;

namespace dorlafen.Interfaces.Gui
{
    /// <summary>
    /// The interface's shared services: its texts and the handling of errors.
    /// </summary>
    public interface IGuiManager
    {
        IResourceManager ResourceManager { get; }

        void ProcessException(Exception ex);
    }
}
