/*
 * Copies an object graph by serializing it with BinaryFormatter into a memory stream and reading
 * it back, so every object reached must be serializable.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace UtilsLib.Utills
{
    /// <summary>
    /// Copies a serializable object with everything it refers to
    /// </summary>
    public static class DeepCopyUtil<T>
    {
        public static T DeepCopy(T source)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                // Rewinds so Deserialize reads what was just written.
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
