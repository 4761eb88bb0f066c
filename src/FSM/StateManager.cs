/*
 * Pools StateGroup objects by the hash of their name. At Start it takes each active child group,
 * disables it, keeps it as the template for that name and pools it together with one clone;
 * GetStateGroup hands out pooled instances, cloning the template when the pool is empty, and
 * RemoveStateGroup takes them back. Awake publishes this instance to StateMachine, which relies on
 * it for every fetch and return.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FSM
{
    public class StateManager : MonoBehaviour
    {
        static StateManager instance;
        public static StateManager Instance
        {
            get
            {
                return instance;
            }
        }

        Dictionary<int, StateGroup> stateMap = new Dictionary<int, StateGroup>();
        public Dictionary<int, StateGroup> StateMap
        {
            get { return stateMap; }
        }

        Dictionary<int, Queue<StateGroup>> stateGroupPool = new Dictionary<int, Queue<StateGroup>>();

        void Awake()
        {
            instance = this;
            StateMachine.StateManager = this;
        }

        void OnDestroy()
        {
            instance = null;
        }

        void Start()
        {
            Init();
        }

        public void Init()
        {
            // GetComponentsInChildren skips inactive objects by default, and Init deactivates what
            // it finds, so a second call finds none of these groups again.
            StateGroup[] objs = GetComponentsInChildren<StateGroup>();
            for (int i = 0, cnt = objs.Length; i < cnt; ++i)
            {
                int hashKey = objs[i].name.GetHashCode();
                objs[i].enabled = false;
                objs[i].gameObject.SetActive(false);

                // Children sharing a name overwrite each other's entries, so only the last one
                // found is kept as template and pooled.
                stateMap[hashKey] = objs[i];

                stateGroupPool[hashKey] = new Queue<StateGroup>();
                stateGroupPool[hashKey].Enqueue(objs[i]);

                // The original is pooled too, so it serves both as template and as an instance
                // handed out.
                GameObject copy = Instantiate(objs[i].gameObject) as GameObject;
                copy.transform.parent = transform;
                copy.name = objs[i].name;

                stateGroupPool[hashKey].Enqueue(copy.GetComponent<StateGroup>());
                copy.SetActive(false);
            }
        }

        public StateGroup GetStateGroup(string key)
        {
            return GetStateGroup(key.GetHashCode());
        }

        public StateGroup GetStateGroup(int hashKey)
        {
            if (stateMap.ContainsKey(hashKey) == false)
            {
                Debug.LogError(gameObject.name + "  Not Found StateGroup");
                return null;
            }

            StateGroup group;
            if (stateGroupPool.ContainsKey(hashKey) && stateGroupPool[hashKey].Count > 0)
            {
                group = stateGroupPool[hashKey].Dequeue();
            }
            else
            {
                // Empty pool: a new clone takes the template's name so its hash keys back into the
                // same pool on return.
                StateGroup template = stateMap[hashKey];
                GameObject copy = Instantiate(template.gameObject) as GameObject;
                copy.name = template.name;
                group = copy.GetComponent<StateGroup>();
                group.transform.parent = transform;
            }

            group.gameObject.SetActive(true);
            group.enabled = true;

            return group;
        }

        public void RemoveStateGroup(StateGroup group)
        {
            // Returned groups move under the manager and are deactivated; names never registered
            // get a new pool, though GetStateGroup still refuses them without a template.
            group.transform.parent = transform;
            group.gameObject.SetActive(false);
            group.enabled = false;

            int hashKey = group.name.GetHashCode();
            if (stateGroupPool.ContainsKey(hashKey) == false)
            {
                stateGroupPool[hashKey] = new Queue<StateGroup>();
            }
            stateGroupPool[hashKey].Enqueue(group);
        }

        //for memory specifications
        public void RemovePool(string name)
        {
            RemovePool(name.GetHashCode());
        }

        public void RemovePool(int keyCode)
        {
            if (stateGroupPool.ContainsKey(keyCode))
            {
                RemovePoolCoroutine(keyCode);
            }
        }

        bool isRemoveState = false;

        public bool IsRemoveState
        {
            get 
            {
                return isRemoveState;
            }

            set
            {
                isRemoveState = value;
            }
        }
        /// <summary>
        /// Run as a coroutine, it keeps IsRemoveState true until the pool for the key is empty,
        /// checking at each frame's end; it removes nothing itself.
        /// </summary>
        System.Collections.IEnumerator RemovePoolCoroutine(int keyCode)
        {
            IsRemoveState = true;
            while(stateGroupPool[keyCode].Count > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            IsRemoveState = false;
        }
    }
}
