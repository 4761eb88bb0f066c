/// <summary>
/// Button layouts passed as PopupManager.OpenPopup's int btnType; the "Default" popup shows the
/// button set of that index. Constants rather than an enum so they pass as the int as they are.
/// Not PopupManager.POPUPTYPE, which is ShowBlockBox's blocking mode.
/// </summary>
public static class POPUPTYPE
{
	public const int NORMAL = 0;
	public const int HIDEOTHERPOPUP = 2;
}
