/*
 * Serializable state that holds condition and action components and drives their lifecycle. Init
 * links each component back to the state and disables it. CheckCondition gates entry behind an
 * optional wait and a periodic delay, then requires every condition to pass. BeginState, Update,
 * LateUpdate and EndState forward to every action, and the update calls only do so while enable is
 * set. Actions report progress through SetFinish into a 32-bit mask, and IsFinish is true once
 * nothing is pending.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace FSM
{
    [System.Serializable]
    public class BaseState
    {
		public enum BehaviourType {
			SINGLE,
			MULTY,
		}
        public List<BaseCondition> conditionList = new List<BaseCondition>();
        public List<BaseAction> actionList = new List<BaseAction>();
        public List<int> childIndex = new List<int>();
		private bool enable;
		public bool Enable{
			get{
				return enable;
			}
		}

        public int ID;

        public StateGroup parentGroup;

		public BehaviourType behaviourType;
		public float time;
		public bool waitToFinish;
		public bool ignoreFinish; //不判断finish  

		private int finish;

        public void SetFinish(int ID, bool isFinish)
		{
			if (isFinish){
				// ID & 0x1f maps the ID to one of 32 bits, so IDs 0 and 32 share bit 0, while
				// actionList[ID] below still uses the full ID as the index.
				finish &= ~(1<<(ID & 0x1f));
				// Disabling the component does not stop BaseState.Update or LateUpdate from
				// calling it, since they check only the state's own enable flag.
				actionList[ID].enabled = false;
			}else{
				finish |= 1<<(ID & 0x1f);
			}
		}

		/// <summary>
		/// Zero when no action has called SetFinish(false) since BeginState cleared the mask, or
		/// when every action that did so has since finished.
		/// </summary>
		public bool IsFinish(){
			return finish == 0;
		}

		private float currentTime;

		public void Init()
		{
			// -1 marks the wait as inactive. StartTimer and CheckCondition treat any value of 0 or
			// less as no wait.
			currentTime = -1.0f;
			enable = false;
            int len = conditionList.Count;
            for (int i = 0; i < len; i++)
            {
				conditionList[i].parentState = this;
                conditionList[i].InitCondition();
				conditionList[i].enabled = false;
            }
            len = actionList.Count;
            for (int i = 0; i < len; i++)
            {
				actionList[i].parentState = this;
				actionList[i].enabled = false;
            }
		    currentDelayTime = 0.0f;
		}

		/// <summary>
		/// Does nothing while the state is active or a countdown is already running. With time 2.5,
		/// the countdown starts at 2.5 and CheckCondition stays false until it runs out; a time of
		/// 0 or less means no wait.
		/// </summary>
		public void StartTimer()
		{
			if(enable || currentTime > 0.0f){
				return;
			}
			enable = false;
			if(time > 0.0f){
				currentTime = time;
			}else{
				currentTime = -1.0f;
			}
		}

        public float conditionDelayTime;

        private float currentDelayTime;

        /// <summary>
        /// With conditionDelayTime 0.5 and currentDelayTime at 0 from Init, the first call drops
        /// below zero and passes, then resets to 0.5, so later calls pass about every half second
        /// of smoothDeltaTime. A delay of 0 or less passes every call.
        /// </summary>
        private bool ConditionTimerCheck()
        {
            if (conditionDelayTime > 0.0f)
            {
                currentDelayTime -= GameTimer.smoothDeltaTime;
                if (currentDelayTime < 0.0f)
                {
                    currentDelayTime = conditionDelayTime;
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        public bool CheckCondition()
        {
			// While the countdown runs, no condition is evaluated. In LocalTime mode it counts
			// down by smoothDeltaTime; in any other mode it ends once the group has run longer
			// than time since its startTime.
			if(currentTime > 0.0f)
			{
				if(parentGroup.timeMode == StateGroup.TimeMode.LocalTime){
					currentTime -= GameTimer.smoothDeltaTime;
				}else{
					if((GameTimer.time-parentGroup.startTime) > time){
						currentTime = -1.0f;
					}
				}
				return false;
			}

            if (!ConditionTimerCheck())
            {
                return false;
            }
            // An empty conditionList passes as soon as both timers allow it.
            for (int i = 0; i < conditionList.Count; i++)
            {
                if (!conditionList[i].CheckCondition())
                {
                    return false;
                }
            }
            return true;
        }

        public void BeginState()
        {
            // The mask is cleared only when the state goes from inactive to active. Calling
            // BeginState again on an active state keeps pending bits but still restarts every
            // action.
            if (!enable)
            {
                finish = 0;
                enable = true;
            }
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].BeginState();
            }
        }

        public void Update()
        {
            if (enable)
            {
                for (int i = 0; i < actionList.Count; ++i)
                {
                    actionList[i].DoUpdate();
                }
            }     
        }

        public void LateUpdate()
        {
            if (enable)
            {
                for (int i = 0; i < actionList.Count; ++i)
                {
                    actionList[i].DoLateUpdate();
                }
            }

        }

        public void EndState()
        { 
            for (int i = 0; i < actionList.Count; ++i)
            {
                actionList[i].EndState();
            }
		    enable = false;
		}
    }
}
