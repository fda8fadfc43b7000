namespace AdministratorConsole.Core.Models
{
    /// <summary>
    /// Kinds of access token the REST API issues and accepts: a user's own (interactive) sign-in,
    /// an application's, an external system's, a two- or three-legged token, or one issued through
    /// Autodesk or Microsoft. The name travels as the token's "Type" claim.
    /// </summary>
    public enum DalrafenOAuthTokenType
    {
        UserInteractive,
        App,
        External,
        TwoLegged,
        ThreeLegged,
        Autodesk,
        Microsoft
    }
}
