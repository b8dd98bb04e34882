using SessionsWrapper;

namespace dorlafen.Interfaces.Email
{
    /// <summary>
    /// One body or the header of an e-mail message.
    /// </summary>
    public interface IBody
    {
        /// <summary>
        /// The text of the body as a stream.
        /// </summary>
        IStream GetFileStream();
    }
}
