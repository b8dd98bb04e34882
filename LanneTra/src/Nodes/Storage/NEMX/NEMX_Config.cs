
/*
 * An empty configuration class with only a parameterless constructor and no state.
 */
namespace LanneTra.Nodes.Storage.NEMX
{
    public class NEMX_Config
    {

        public NEMX_Config()
        {
        }


    }
}
