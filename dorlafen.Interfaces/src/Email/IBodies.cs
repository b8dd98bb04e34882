namespace dorlafen.Interfaces.Email
{
    /// <summary>
    /// The bodies of an e-mail message, one per format.
    /// </summary>
    public interface IBodies
    {
        /// <summary>
        /// The UTF-16 text body, or null.
        /// </summary>
        /// <summary>
        /// The 8-bit text body, or null.
        /// </summary>
        IBody Plain { get; }

        IBody Unicode { get; }

        IBody Html { get; }

        IBody Rtf { get; }
    }
}
