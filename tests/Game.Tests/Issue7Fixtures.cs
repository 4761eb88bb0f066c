using System.Collections.Generic;
using FSM;
using UnityEngine;

namespace Game.Tests
{
    /// Objects the server, debug, sound and effect tests build as their scenes would hold them.
    static class Issue7Fixtures
    {
        /// The game scene's manager, its Start left off (only its Instance and sound are used).
        public static GameSceneManager GameSceneManager(GameSound sound = null)
        {
            var go = new GameObject("GameSceneManager");
            go.SetActive(false);
            GameSceneManager gsm = go.AddComponent<GameSceneManager>();
            gsm.enabled = false;
            gsm.gameSound = sound;
            gsm.unitControlManager = go.AddComponent<UnitControlManager>();
            var ui = new GameObject("UI");
            ui.SetActive(false);
            gsm.respawnUI = ui.AddComponent<RespawnUI>();
            gsm.resultUI = ui.AddComponent<ResultUI>();
            go.SetActive(true);
            return gsm;
        }

        /// A state group whose root state keeps running (its only child waits on a condition that
        /// never holds) and runs the given actions.
        public static StateGroup RunningGroup(string name, params BaseAction[] actions)
        {
            StateGroup group = new GameObject(name).AddComponent<StateGroup>();
            var root = new BaseState { parentGroup = group, childIndex = new List<int> { 1 }, actionList = new List<BaseAction>(actions) };
            group.stateList.Add(root);
            group.stateList.Add(new BaseState { parentGroup = group, conditionList = new List<BaseCondition> { group.gameObject.AddComponent<BaseCondition>() } });
            group.root.Add(0);
            return group;
        }
    }
}
