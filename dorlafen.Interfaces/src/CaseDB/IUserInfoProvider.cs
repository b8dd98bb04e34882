namespace dorlafen.Interfaces.CaseDB
{
    /// <summary>
    /// Gives the personal information the user keeps with the case.
    /// </summary>
    public interface IUserInfoProvider
    {
        string UsersPersonalInfo { get; set; }
    }
}
