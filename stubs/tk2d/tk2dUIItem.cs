// Stand-in for 2D Toolkit's tk2dUIItem: a touchable UI item raising its click event and message.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event System.Action OnClick;

    // Target GameObject to SendMessage to, with the method name for a click ("" sends nothing).
    public GameObject sendMessageTarget = null;
    public string SendMessageOnClickMethodName = "";

    // Raises, as a full tap would, the click event and then the click message.
    public void SimulateClick()
    {
        if (OnClick != null) OnClick();
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this, SendMessageOptions.DontRequireReceiver);
    }
}
