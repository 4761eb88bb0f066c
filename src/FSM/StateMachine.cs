/*
 * Owns the state groups running on one object, keyed by the hash of each group's name, plus a
 * per-machine value store that conditions read. Groups are fetched from the shared StateManager
 * pool, wired back to this machine and played; when a group ends or is removed it is only queued,
 * and this component's LateUpdate unregisters it and, if pooled, returns it to the StateManager.
 * The static StateManager must be set, which StateManager's Awake does, before groups are added or
 * returned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FSM
{
    public class StateMachine : MonoBehaviour
    {
        //State 풀링해주기 위해 필요.
        static StateManager stateManager;
        
        public static StateManager StateManager
        {
            set { stateManager = value; }
        }

        //변수 저장소들
        Dictionary<int, int> intValue = new Dictionary<int, int>();
        Dictionary<int, float> floatValue = new Dictionary<int, float>();
        Dictionary<int, bool> boolValue = new Dictionary<int, bool>();
        Dictionary<int, MonoBehaviour> monoValue = new Dictionary<int, MonoBehaviour>();
        Dictionary<int, object> objectValue = new Dictionary<int, object>();

        /// <summary>
        /// Looks through the int, float, bool and object stores in that order and returns the first
        /// hit, boxing numbers; mono values are never searched, and unknown keys give null.
        /// Example: a key set as both int 2 and float 0.5 returns the int 2.
        /// </summary>
        public object GetValue(int hashKey)
        {
            if (intValue.ContainsKey(hashKey))
            {
                return intValue[hashKey];
            }
            else if (floatValue.ContainsKey(hashKey))
            {
                return floatValue[hashKey];
            }
            else if (boolValue.ContainsKey(hashKey))
            {
                return boolValue[hashKey];
            }
            else if (objectValue.ContainsKey(hashKey))
            {
                return objectValue[hashKey];
            }

            return null;
        }

        public void SetIntValue(int hashKey, int n)
        {
            intValue[hashKey] = n;
        }

        /// <summary>
        /// Missing int keys give 0 without logging, unlike the float, bool and mono getters.
        /// </summary>
        public int GetIntValue(int hashKey)
        {
            if(intValue.ContainsKey(hashKey) == false)
            {
                return 0;
            }
            return intValue[hashKey];
        }

        public void SetFloatValue(int hashKey, float f)
        {
            floatValue[hashKey] = f;
        }

        public float GetFloatValue(int hashKey)
        {
            if (floatValue.ContainsKey(hashKey) == false)
            {
                Debug.LogError("floatValue.ContainsKey( " + hashKey + " ) == false");
                return 0;
            }
            return floatValue[hashKey];
        }

        public void SetBoolValue(int hashKey, bool b)
        {
            boolValue[hashKey] = b;
        }

        public bool GetBoolValue(int hashKey)
        {
            if (boolValue.ContainsKey(hashKey) == false)
            {
                Debug.LogError("boolValue.ContainsKey( " + hashKey + " ) == false");
                return false;
            }
            return boolValue[hashKey];
        }

        public void SetMonoValue(int hashKey, MonoBehaviour mono)
        {
            monoValue[hashKey] = mono;
        }

        public MonoBehaviour GetMonoValue(int hashKey)
        {
            if (monoValue.ContainsKey(hashKey) == false)
            {
                Debug.LogError("monoValue.ContainsKey( " + hashKey + " ) == false");
                return null;
            }
            return monoValue[hashKey];
        }

        public void SetObjectValue(int hashKey, object o)
        {
            objectValue[hashKey] = o;
        }

        public object GetObjectValue(int hashKey)
        {
            if (objectValue.ContainsKey(hashKey) == false)
            {
                return null;
            }
            return objectValue[hashKey];
        }

        Dictionary<int, StateGroup> stateGroup = new Dictionary<int, StateGroup>();

        /// <summary>
        /// Counts registered groups, including ones queued for removal until the next LateUpdate.
        /// </summary>
        public int GetStateCount()
        {
            return stateGroup .Count;
        }

        Queue<StateGroup> removeList = new Queue<StateGroup>();

        void OnStateGroupEnd(StateGroup group)
        {
            RemoveGroup(group);
        }

        /// <summary>
        /// Drains queued removals: each group is disabled, dropped from the dictionary by its name
        /// hash and, when saveToManager is set, pooled; otherwise its GameObject stays active.
        /// </summary>
        void LateUpdate()
        {
            while (removeList.Count > 0)
            {
                StateGroup g = removeList.Dequeue();

                g.enabled = false;
                stateGroup.Remove(g.name.GetHashCode());
                if (g.saveToManager == true)
                {
                    stateManager.RemoveStateGroup(g);
                }
            }
        }

        public StateGroup FindStateGroup(string name)
        {
            int nameIndex = name.GetHashCode();

            return FindStateGroup(nameIndex);
        }

        /// <summary>
        /// Returns null for names not currently registered, including ones already drained from
        /// removeList.
        /// </summary>
        public StateGroup FindStateGroup(int hashKey)
        {
            if (stateGroup.ContainsKey(hashKey))
            {
                return stateGroup[hashKey];
            }

            return null;
        }

        /// <summary>
        /// Groups on other layers are left as they are.
        /// </summary>
        public void EnableStateGroupToLayer(int hashKey, bool enable)
        {
            foreach(KeyValuePair<int, StateGroup> kvp in stateGroup)
            {
                if(kvp.Value.layer.hashKey == hashKey)
                {
                    kvp.Value.enabled = enable;
                }
            }
        }

        public void AddGroup(string name)
        {
            AddGroup(name.GetHashCode());
        }

        /// <summary>
        /// Takes an instance from the StateManager pool by name hash and adds it.
        /// </summary>
        public void AddGroup(int hashKey)
        {
            AddGroup(stateManager.GetStateGroup(hashKey));
        }

        /// <summary>
        /// If a group with the same name is already running, the newly fetched instance goes back
        /// to the pool and the existing group plays again without Init, kept even if it was queued
        /// for removal. Otherwise the new group is registered, wired to this machine, reset and
        /// started.
        /// </summary>
        public void AddGroup(StateGroup group, bool isChild = true)
        {
            group.gameObject.SetActive(true);
            group.enabled = true;

            int nameIndex = group.name.GetHashCode();

            if (stateGroup.ContainsKey(nameIndex))
            {
                StateGroup existing = stateGroup[nameIndex];
                // Cycles the queue once through its current length, dropping every entry for the
                // existing group and keeping the rest in order.
                int pending = removeList.Count;
                for (int i = 0; i < pending; i++)
                {
                    StateGroup queued = removeList.Dequeue();
                    if (queued != existing)
                    {
                        removeList.Enqueue(queued);
                    }
                }
                // The freshly fetched instance is returned to the pool only when saveToManager is
                // set.
                if (group.saveToManager == true)
                {
                    stateManager.RemoveStateGroup(group);
                }
                // No Init here: the existing group's states, count and values carry over and its
                // roots are queued again.
                stateGroup[nameIndex].Play();
            }
            else
            {
                stateGroup[nameIndex] = group;
                // With isChild the group moves under this machine's transform; otherwise it keeps
                // its parent.
                if (isChild == true)
                {
                    group.transform.parent = transform;
                }
                // The end callback queues the group for removal here once its running count
                // reaches zero.
                group.onStateGroupEnd = OnStateGroupEnd;
                group.parentMachine = this;
                // Init must precede Play so counts, queue and states start fresh.
                group.Init();
                group.Play();
            }
        }

        public void RemoveGroup(string name)
        {
            if (stateGroup.ContainsKey(name.GetHashCode()) == false)
            {
                return;
            }

            // Queued rather than removed at once; the group keeps running until this machine's
            // next LateUpdate, and adding it back before then cancels the removal.
            removeList.Enqueue(stateGroup[name.GetHashCode()]);
        }

        /// <summary>
        /// Queues the given group without checking that it is registered.
        /// </summary>
        public void RemoveGroup(StateGroup group)
        {
            removeList.Enqueue(group);
        }

        public void SetEnable(string name, bool enable)
        {
            SetEnable(name.GetHashCode(), enable);
        }

        /// <summary>
        /// Disabling a group stops Unity calling its Update and LateUpdate, pausing it in place;
        /// unknown keys are ignored.
        /// </summary>
        public void SetEnable(int hash, bool enable)
        {
            StateGroup group = FindStateGroup(hash);

            if (group == null)
            {
                return;
            }

            group.enabled = enable;
        }

        /// <summary>
        /// Toggles every registered group, including ones queued for removal.
        /// </summary>
        public void SetEnalbeAll(bool enable)
        {
            foreach (KeyValuePair<int, StateGroup> kv in stateGroup)
            {
                kv.Value.enabled = enable;
            }
        }

        /// <summary>
        /// Pooled groups go back to the StateManager, others are deactivated and disabled; then the
        /// registry and all five value stores are emptied.
        /// </summary>
        public void Release()
        {
            //stateManager을 통한거만 릴리즈
            foreach (KeyValuePair<int, StateGroup> kv in stateGroup)
            {
                if (kv.Value.saveToManager)
                {
                    stateManager.RemoveStateGroup(kv.Value);
                }
                else
                {
                    kv.Value.gameObject.SetActive(false);
                    kv.Value.enabled = false;
                }
            }
            stateGroup.Clear();

            intValue.Clear();
            floatValue.Clear();
            boolValue.Clear();
            monoValue.Clear();
            objectValue.Clear();
        }
    }
}
