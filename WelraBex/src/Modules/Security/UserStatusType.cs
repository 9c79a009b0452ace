namespace WelraBex.Modules.Security;

/// <summary>
/// The LoginStatus code the LoginUser stored procedure returns, and the Activity code written
/// to LoginHistory. The procedure is not in the source tree and nothing in the tree names the
/// numbers, so only SuccessfulLogin (1) logs a user in; 0 (what an unset LoginStatus reads as)
/// and every code not listed here fall to the refusal branch of LoginViewModel's switch.
/// </summary>
public enum UserStatusType
{
    SuccessfulLogin = 1,
    PasswordChanged = 2,
    Disabled = 3,
    PasswordExpired = 4,
    IncorrectPassword = 5
}
