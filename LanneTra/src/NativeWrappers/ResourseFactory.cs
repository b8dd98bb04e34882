/*
 * Chooses the wrapper class for a native resource from its variant type code, so streams,
 * random-access streams and storages each get their own wrapper.
 */
namespace LanneTra.NativeWrappers
{
    public class ResourseFactory
    {
        public static ResourceWrapper BuildResourse(VariantDescriptorInfo vd, ResourceWrapper owner)
        {

            switch ((VariantType)vd.type)
            {
                case VariantType.vtStream:
                    return new StreamWrapper(vd.pData, owner);
                case VariantType.vtRandomStream:
                    return new RandomStreamWrapper(vd.pData, owner);
                case VariantType.vtStorage:
                case VariantType.vtInputStorage:
                    // Both storage variants share one wrapper class, which receives the type so it
                    // can tell them apart; unknown type codes fall back to a plain
                    // ResourceWrapper.
                    return new StorageWrapper(vd.pData, owner, (VariantType)vd.type);
                default:
                    return new ResourceWrapper(vd.pData, owner);

            }
        }

    }
}
