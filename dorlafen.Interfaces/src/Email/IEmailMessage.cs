namespace dorlafen.Interfaces.Email
{
    /// <summary>
    /// An e-mail message of a mail store.
    /// </summary>
    public interface IEmailMessage
    {
    }
}
