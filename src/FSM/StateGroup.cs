/*
 * Runs a graph of states held in stateList, where each state lists child indices and the roots
 * start the run. States are queued by Play or by a passing child condition, and are begun and
 * counted only in LateUpdate; leaf states that are done, and parents whose child took over, are
 * ended and uncounted. When the running count falls to zero the group reports its end through
 * onStateGroupEnd. Per-group value stores sit alongside, with the same get and set rules as
 * StateMachine's.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FSM
{
    public class StateGroup : MonoBehaviour
    {
        public class ParentMachine
        {
            public StateMachine machine = null;
            public float startTime;
        }

        public LinkedList<ParentMachine> parent = new LinkedList<ParentMachine>();
        public StateMachine parentMachine;

        /// <summary>
        /// When true, StateMachine returns this group to the StateManager pool on removal or
        /// Release instead of only disabling it.
        /// </summary>
        public bool saveToManager = true;

        public List<BaseState> stateList = new List<BaseState>();
        public List<int> root = new List<int>();
        /// <summary>
        /// Filled by Play and ConditionCheck, drained at the end of LateUpdate.
        /// </summary>
        Queue<int> startQueue = new Queue<int>();
        public delegate void OnGroupEndHandler(StateGroup group);
        public OnGroupEndHandler onStateGroupEnd;

        /// <summary>
        /// Running states: raised as each queued state begins, lowered by every RemoveState.
        /// </summary>
        int count = 0;

        /// <summary>
        /// Matched by StateMachine.EnableStateGroupToLayer to toggle groups per layer.
        /// </summary>
        public HashCodePair layer = new HashCodePair();

        //변수 저장소들
        public Dictionary<int, int> intValue = new Dictionary<int, int>();
        public Dictionary<int, float> floatValue = new Dictionary<int, float>();
        public Dictionary<int, bool> boolValue = new Dictionary<int, bool>();
        public Dictionary<int, MonoBehaviour> monoValue = new Dictionary<int, MonoBehaviour>();
        public Dictionary<int, object> objectValue = new Dictionary<int, object>();

        public enum TimeMode
        {
            LocalTime,      //StateGroup 내부 동기화
            GroupTime,      //GlobalTime 동기화
        }
        public TimeMode timeMode = TimeMode.LocalTime;
        [HideInInspector]
        public float startTime = 0;

        /// <summary>
        /// Call before Play: resets the count and queue and reinitialises every state; only
        /// intValue is cleared, so float, bool, mono and object values carry over.
        /// </summary>
        public void Init()
        {
            count = 0;

            startQueue.Clear();
            for (int i = 0; i < stateList.Count; ++i)
            {
                stateList[i].Init();
            }

            intValue.Clear();
        }

        public void Play()
        {
            // In GroupTime all timers start together here, so every state measures from the
            // group's start, not from its own.
            if (timeMode == TimeMode.GroupTime)
            {
                for (int i = 0; i < stateList.Count; ++i)
                {
                    startTime = GameTimer.time;
                    stateList[i].StartTimer();
                }
            }

            for (int i = 0; i < root.Count; ++i)
            {
                AddState(root[i]);
            }
        }

        /// <summary>
        /// Unity skips Update and LateUpdate while the component is disabled, which is how
        /// StateMachine pauses a group.
        /// </summary>
        void Update()
        {
            for (int i = 0; i < stateList.Count; ++i)
            {
                if (!stateList[i].Enable)
                {
                    continue;
                }

                BaseState state = stateList[i];
                state.Update();
            }
        }

        void LateUpdate()
        {
            for (int i = 0; i < stateList.Count; ++i)
            {
                if (!stateList[i].Enable)
                {
                    continue;
                }

                BaseState state = stateList[i];
                state.LateUpdate();

                // A state that need not wait, or has finished, ends only when it has no children;
                // a parent stays running until ConditionCheck starts one of its children.
                if (state.waitToFinish == false || state.IsFinish())
                {
                    if (state.childIndex.Count == 0)
                    {
                        RemoveState(i);
                        continue;
                    }
                }

                ConditionCheck(i);
            }

            // Queued states begin after the scan, so a child started this frame is first updated
            // and checked next frame.
            while (startQueue.Count > 0)
            {
                int index = startQueue.Dequeue();
                stateList[index].BeginState();

                //childIndex에 있는 state중 enable 안된것들도 타임 다시 측정
                //상위state가 끝나고 하위 state가 실행되서 
                if (timeMode == TimeMode.LocalTime)
                {
                    for (int i = 0; i < stateList[index].childIndex.Count; ++i)
                    {
                        int indexChild = stateList[index].childIndex[i];
                        BaseState stateChild = stateList[indexChild];
                        stateChild.StartTimer();
                    }
                }

                ++count;
            }

            // With no roots, or once every state has ended, the group reports its end; this
            // repeats each LateUpdate while the count stays zero and the component stays enabled.
            if (count == 0)
            {
                if (onStateGroupEnd != null)
                {
                    onStateGroupEnd(this);
                }
            }
        }

        /// <summary>
        /// In SINGLE mode only the first child whose condition passes runs; other modes try
        /// every child. The parent ends when any child runs.
        /// </summary>
        void ConditionCheck(int stateID)
        {
            //자신의 상태가 끝나지 않았다면 SelectType 상관없이 Condition false
            bool on = true;
            if (stateList[stateID].waitToFinish && !stateList[stateID].IsFinish())
            {
                on = false;
            }

            //이하 child 조건검사
            bool childInvoked = false;
            for (int i = 0; i < stateList[stateID].childIndex.Count; ++i)
            {
                int index = stateList[stateID].childIndex[i];
                BaseState childState = stateList[index];

                // Children flagged ignoreFinish are still tested while the parent runs, so they
                // can cut it short.
                if (on == false && childState.ignoreFinish == false)
                {
                    continue;
                }

                if (childState.CheckCondition())
                {
                    // An idle child is queued and counted when it begins; a running child restarts
                    // in place and count is unchanged.
                    if (!childState.Enable)
                    {
                        AddState(index);
                    }
                    else
                    {
                        childState.BeginState();
                    }
                    childInvoked = true;

                    if (stateList[stateID].behaviourType == BaseState.BehaviourType.SINGLE)
                    {
                        break;
                    }
                }
            }

            // Example: count 1 with one idle child passing drops to 0 here and returns to 1 when
            // the child begins later in this LateUpdate, so the group does not end.
            if (childInvoked)
            {
                RemoveState(stateID);
            }
        }

        void AddState(int stateID)
        {
            startQueue.Enqueue(stateID);
        }

        void RemoveState(int stateID)
        {
            stateList[stateID].EndState();
            --count;
        }

        #region #. 변수 set/get
        public void SetIntValue(int hashKey, int n)
        {
            intValue[hashKey] = n;
        }

        /// <summary>
        /// Missing int keys give 0 silently; the float, bool and mono getters log an error and
        /// return a default, and the object getter returns null silently.
        /// </summary>
        public int GetIntValue(int hashKey)
        {
            if (intValue.ContainsKey(hashKey) == false)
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
        #endregion
    }

}
