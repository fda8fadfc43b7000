/// <summary>
/// Role enum declared outside any namespace, with one member, Adminisratator, explicitly 0.
/// </summary>
public enum UserRoleType
{
    Adminisratator = 0,
}
