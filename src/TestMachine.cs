/*
 * Debug buttons drive a StateMachine: one seeds the int "TestValue", keyed by its string hash,
 * with 10, then adds group "StateTest"; the others remove it or release the machine.
 */
using UnityEngine;
using FSM;

public class TestMachine : MonoBehaviour
{
    public StateMachine machine;

    void OnGUI() {
        if (GUILayout.Button("State Start")) {
            machine.SetIntValue("TestValue".GetHashCode(), 10);
            machine.AddGroup("StateTest");
        }

        if (GUILayout.Button("Remove")) {
            machine.RemoveGroup("StateTest");
        }

        if (GUILayout.Button("Release")) {
            machine.Release();
        }
    }
}
