namespace dorlafen.Interfaces.Email
{
    /// <summary>
    /// One recipient of an e-mail message.
    /// </summary>
    public interface IRecipient
    {
        string EmailName { get; }

        string EmailAddress { get; }
    }
}
