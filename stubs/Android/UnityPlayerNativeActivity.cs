// Stand-in for the game's Android player activity (the Java side of AndroidUtil): each call
// logged, with plain answers.
using UnityEngine;

namespace Android
{
    public class UnityPlayerNativeActivity
    {
        public void UnityInitSceneStart() { Debug.Log("Android: UnityInitSceneStart"); }

        public void Umeng_Init() { Debug.Log("Android: Umeng_Init"); }

        public string getDeviceInfo() { return "stand-in device"; }

        public string getOPID() { return Host.OperatorId; }
    }
}
