using System.Collections.Generic;
using FSM;
using UnityEngine;

namespace Game.Tests
{
    /// Builders for what the editor holds in a scene: state groups under a StateManager, states
    /// with their actions and conditions, paths in a PathManager.
    public static class SkillFixtures
    {
        public static StateManager NewStateManager()
        {
            return new GameObject("StateManager").AddComponent<StateManager>();
        }

        public static StateGroup NewGroup(StateManager manager, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = manager.transform;
            return go.AddComponent<StateGroup>();
        }

        /// A state of the group; actions and conditions are components on the group's object,
        /// each action's ID its index in the list.
        public static BaseState AddState(StateGroup group, bool root, params Component[] parts)
        {
            BaseState state = new BaseState();
            state.ID = group.stateList.Count;
            state.parentGroup = group;
            foreach (Component c in parts)
            {
                if (c is BaseAction a) { a.ID = state.actionList.Count; state.actionList.Add(a); }
                else state.conditionList.Add((BaseCondition)c);
            }
            group.stateList.Add(state);
            if (root) group.root.Add(state.ID);
            return state;
        }

        public static T Part<T>(StateGroup group) where T : Component
        {
            return group.gameObject.AddComponent<T>();
        }

        public static HashCodePair Key(string name)
        {
            return new HashCodePair { hashKey = name.GetHashCode() };
        }

        public static Path NewPath(string key, params Vector3[] points)
        {
            Path p = new Path { key = Key(key), transPos = points, transRot = new List<Quaternion>(), transScale = new List<Vector3>() };
            foreach (Vector3 _ in points) { p.transRot.Add(Quaternion.identity); p.transScale.Add(Vector3.one); }
            return p;
        }
    }
}
