/// <summary>
/// Reply packet of the game server. Every reply carries code (eProtocolErrorCode, 200 is success);
/// a protocol's own packet class derives from this and adds its reply fields. Built by
/// Activator.CreateInstance or LitJson through its implicit parameterless constructor, and its
/// fields are public and of the kinds NetworkManager.SetProperty copies (int, string, double,
/// arrays and nested objects of those).
/// </summary>
public class PK_Base
{
    public int code;
}
