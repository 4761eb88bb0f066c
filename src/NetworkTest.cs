/*
 * Test screen for account creation. Start initializes the manager and registers a handler for
 * CREATE_ACCOUNT replies, and OnDestroy unregisters it. The button sends fixed sample account
 * fields, and the account_id that comes back is shown in a text area.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetworkTest : MonoBehaviour {

    public NetworkManager manager;

    public string address = "http://203.0.113.124";

    string accountIdText = string.Empty;

    void Start()
    {
        manager.Init();
        
        manager.AddPacketReceiver(eGameProtocol.CREATE_ACCOUNT, this.OnCreateAccountReceiver);
    }

    void OnDestroy()
    {
        manager.RemovePacketReceiver(eGameProtocol.CREATE_ACCOUNT, OnCreateAccountReceiver);
    }

    void OnCreateAccountReceiver(PK_Base packet)
    {
        PK_CreateAccount pc = packet as PK_CreateAccount;
        // The cast gives null for an empty response, and also for a failed one, which arrives as a
        // plain PK_Base, so the text stays as it was.
        if (pc == null) return;
        accountIdText = (pc.account_id);
    }

    void OnGUI()
    {
        if(GUILayout.Button("Create Account Send"))
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param["device_id"] = ("1234567877");
            param["account_level"] = ("1");
            param["exp"] = (10);
            param["coin"] = (10);
            param["free_coin"] = (10);
            param["jewel"] = (10);

            manager.Send(eGameProtocol.CREATE_ACCOUNT, param, this.address);
        }
        GUILayout.TextArea(accountIdText);

        if (GUILayout.Button("Create Character Send"))
        {
        
        }
    }
}
