using System.Collections;

namespace dorlafen.Interfaces.Email
{
    /// <summary>
    /// The recipients of an e-mail message.
    /// </summary>
    public interface IRecipients
    {
        ICollection To { get; }

        ICollection Cc { get; }

        ICollection Bcc { get; }
    }
}
