/*
 * Declares an internal class with only an empty constructor.
 */
using System.Windows.Forms;

namespace dorlafen.Framework.Generic
{
    class GUIHandler
    {
        public GUIHandler()
        {
        }
    }
}
