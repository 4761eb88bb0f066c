/*
 * Base skill state for a generic state machine keyed by T, with empty virtual lifecycle hooks for
 * subclasses to override, plus a clamped skill-timer setter and a shallow Copy.
 */
using System;
using UnityEngine;

public class TSkillState<T> where T : IComparable, IConvertible, IFormattable
{
    public enum eBehaviourType
    {
        None,
        Overlap,
        Copy
    }

    public eBehaviourType m_behaviourType;

    public object[] m_arg;
    public TGameFSM<T> m_caller;
    /// <summary>
    /// Only subclasses can assign it, since State exposes it read-only.
    /// </summary>
    protected T m_eState;

    public TSkillState()
    {
    }

    public T State
    {
        get { return m_eState; }
    }

    public virtual void Init()
    {
    }

    public virtual void BeginState()
    {
    }

    public virtual void StartState()
    {
    }

    public virtual void PrevUpdateState()
    {
    }

    public virtual void PostUpdateState()
    {
    }

    public virtual void LateUpdateState()
    {
    }

    public virtual void EndState()
    {
    }

    public virtual void Release()
    {
    }

    public void SetSkillTimer(int index,float time)
    {
        // With no manager instance the call silently does nothing.
        if (UnitControlManager.Instance == null)
        {
            return;
        }

        // Negative times are clamped, so -1.5 is sent as 0.
        if (time < 0)
        {
            time = 0;
        }

        UnitControlManager.Instance.SetSkillTimer(index,time);
    }

    public TSkillState<T> Copy()
    {
        // MemberwiseClone is shallow, so the copy shares the m_arg array and m_caller with the
        // original.
        return MemberwiseClone() as TSkillState<T>;
    }
}
