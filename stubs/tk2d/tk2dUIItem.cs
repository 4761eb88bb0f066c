// Stand-in for 2D Toolkit's tk2dUIItem: a touchable UI item raising down/up/click/release events and messages.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event System.Action OnDown;
    public event System.Action OnUp;
    public event System.Action OnClick;
    public event System.Action OnRelease;

    // Target GameObject to SendMessage to, with the method name for each event ("" sends nothing).
    public GameObject sendMessageTarget = null;
    public string SendMessageOnDownMethodName = "";
    public string SendMessageOnUpMethodName = "";
    public string SendMessageOnClickMethodName = "";
    public string SendMessageOnReleaseMethodName = "";

    // Raises, as a full tap would, down, up, click and release in that order; each fires its event
    // and then sends its message.
    public void SimulateClick()
    {
        if (OnDown != null) OnDown();
        DoSendMessage(SendMessageOnDownMethodName);

        if (OnUp != null) OnUp();
        DoSendMessage(SendMessageOnUpMethodName);

        if (OnClick != null) OnClick();
        DoSendMessage(SendMessageOnClickMethodName);

        if (OnRelease != null) OnRelease();
        DoSendMessage(SendMessageOnReleaseMethodName);
    }

    void DoSendMessage(string methodName)
    {
        if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
            sendMessageTarget.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
    }
}
