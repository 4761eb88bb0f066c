// Stand-in for the billing SDK's Java class that GallenexMgr calls. A payment always answers
// unpaid: on the next frame it sends OnFail, with the SDK's JSON, to the object named
// GallenexMgr. ExitGame quits; the music state is on.
using UnityEngine;

namespace Android
{
    public class RalvoriaGallenex
    {
        /// The SDK's code for a failed payment.
        const int PayFailed = 102;

        public bool IsInit() { return true; }

        public void Gallenex_Pay_Console(string propId, string chargeCash, string currencyType, string propName, string propCount, string propDes, string extendParams)
        {
            Debug.Log("Billing: " + propName + " (" + chargeCash + ") not paid");
            string json = "{\"iq\":" + PayFailed + ",\"b\":\"\",\"c\":\"\"}";
            Host.NextFrame(() => Host.SendMessage("GallenexMgr", "OnFail", json));
        }

        public void ExitGame() { Application.Quit(); }

        public string getChannelName() { return "stand-in"; }

        public bool Gallenex_GetMusicState() { return true; }
    }
}
