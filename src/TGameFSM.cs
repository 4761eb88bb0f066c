using System;
using System.Collections.Generic;

/// <summary>
/// Runs skill states side by side, one per key. States are created once through InitState and
/// reused; a running state ends itself by calling RemoveState from its EndState, and the removal
/// takes effect at the end of PostUpdate. The owner drives it each frame with PrevUpdate, then
/// PostUpdate, then LateUpdate.
/// </summary>
public class TGameFSM<T> where T : IComparable, IConvertible, IFormattable
{
    /// <summary>
    /// Created states by key, reused each time the key is added again.
    /// </summary>
    protected Dictionary<T, TSkillState<T>> m_initState = new Dictionary<T, TSkillState<T>>();

    // Running states by key, the states AddState queued for the next PrevUpdate with their
    // arguments, and the keys that ended and leave at the end of PostUpdate.
    private Dictionary<T, TSkillState<T>> m_runState = new Dictionary<T, TSkillState<T>>();
    private List<KeyValuePair<T, object[]>> m_addState = new List<KeyValuePair<T, object[]>>();
    private List<T> m_removeState = new List<T>();

    /// <summary>
    /// Creates the state of that key into m_initState. The base has no states to make; a derived
    /// machine maps each key to its state class.
    /// </summary>
    public virtual void InitState(T state)
    {
    }

    /// <summary>
    /// Starts the state at the next PrevUpdate with these arguments. Adding a state that is
    /// running restarts it (BeginState again) with the new arguments.
    /// </summary>
    public void AddState(T state, params object[] arg)
    {
        if (Prepare(state, arg) == null)
            return;

        m_addState.Add(new KeyValuePair<T, object[]>(state, arg));
    }

    /// <summary>
    /// Starts the state now, in this call, with these arguments.
    /// </summary>
    public void AddStateImmediate(T state, params object[] arg)
    {
        if (Prepare(state, arg) == null)
            return;

        Begin(state, arg);
    }

    /// <summary>
    /// Takes the state out at the end of PostUpdate. Called from a state's EndState; calling it
    /// again, or for a state that is not running, does nothing.
    /// </summary>
    public void RemoveState(T state)
    {
        if (!m_runState.ContainsKey(state) || m_removeState.Contains(state))
            return;

        m_removeState.Add(state);
    }

    /// <summary>
    /// Ends the state now (its EndState) and takes it out at once, together with any start of it
    /// still waiting for PrevUpdate.
    /// </summary>
    public void RemoveStateImmediate(T state)
    {
        TSkillState<T> running = GetRunning(state);
        if (running != null)
        {
            running.EndState();
        }

        m_runState.Remove(state);
        m_removeState.Remove(state);
        m_addState.RemoveAll(item => item.Key.Equals(state));
    }

    /// <summary>
    /// Ends a running state through its EndState; it leaves at the end of PostUpdate.
    /// </summary>
    public void EndSkill(T state)
    {
        TSkillState<T> running = GetRunning(state);
        if (running == null)
            return;

        running.EndState();
        RemoveState(state);
    }

    /// <summary>
    /// Releases a running state through its Release; it leaves at the end of PostUpdate.
    /// </summary>
    public void ReleaseSkill(T state)
    {
        TSkillState<T> running = GetRunning(state);
        if (running == null)
            return;

        running.Release();
        RemoveState(state);
    }

    /// <summary>
    /// Releases every running state and drops all running, waiting and ending states. The
    /// created states stay in m_initState for reuse.
    /// </summary>
    public void Release()
    {
        List<T> keys = new List<T>(m_runState.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            TSkillState<T> running = GetRunning(keys[i]);
            if (running != null)
            {
                running.Release();
            }
        }

        m_runState.Clear();
        m_addState.Clear();
        m_removeState.Clear();
    }

    /// <summary>
    /// The running state of that key, else its created state, else null.
    /// </summary>
    public TSkillState<T> GetState(T state)
    {
        TSkillState<T> result;
        if (m_runState.TryGetValue(state, out result))
            return result;

        m_initState.TryGetValue(state, out result);
        return result;
    }

    /// <summary>
    /// True when the state of that key has been created.
    /// </summary>
    public bool IsExists(T state)
    {
        return m_initState.ContainsKey(state);
    }

    /// <summary>
    /// True while the state of that key is running and has not ended.
    /// </summary>
    public bool CheckState(T state)
    {
        return GetRunning(state) != null;
    }

    /// <summary>
    /// Starts the states AddState queued, in the order they were added, then runs each running
    /// state's PrevUpdateState.
    /// </summary>
    public void PrevUpdate()
    {
        if (m_addState.Count > 0)
        {
            List<KeyValuePair<T, object[]>> adds = new List<KeyValuePair<T, object[]>>(m_addState);
            m_addState.Clear();

            for (int i = 0; i < adds.Count; ++i)
            {
                Begin(adds[i].Key, adds[i].Value);
            }
        }

        foreach (T key in new List<T>(m_runState.Keys))
        {
            TSkillState<T> running = GetRunning(key);
            if (running != null)
            {
                running.PrevUpdateState();
            }
        }
    }

    /// <summary>
    /// Runs each running state's PostUpdateState over a copy of the running set, so states may
    /// end or start others meanwhile, then takes out the states that ended.
    /// </summary>
    public void PostUpdate()
    {
        foreach (T key in new List<T>(m_runState.Keys))
        {
            TSkillState<T> running = GetRunning(key);
            if (running != null)
            {
                running.PostUpdateState();
            }
        }

        for (int i = 0; i < m_removeState.Count; ++i)
        {
            m_runState.Remove(m_removeState[i]);
        }
        m_removeState.Clear();
    }

    public void LateUpdate()
    {
        foreach (T key in new List<T>(m_runState.Keys))
        {
            TSkillState<T> running = GetRunning(key);
            if (running != null)
            {
                running.LateUpdateState();
            }
        }
    }

    // Creates the state if missing and hands it this machine and the arguments.
    private TSkillState<T> Prepare(T state, object[] arg)
    {
        if (!m_initState.ContainsKey(state))
        {
            InitState(state);
        }

        TSkillState<T> result;
        if (!m_initState.TryGetValue(state, out result) || result == null)
            return null;

        result.m_caller = this;
        result.m_arg = arg;
        return result;
    }

    // Marks the state running before its BeginState, since many states end inside BeginState.
    // A state that ended this frame and starts again is no longer taken out.
    private void Begin(T state, object[] arg)
    {
        TSkillState<T> result = m_initState[state];
        result.m_caller = this;
        result.m_arg = arg;

        m_removeState.Remove(state);
        m_runState[state] = result;

        result.BeginState();
    }

    // The running state of that key that has not ended, else null.
    private TSkillState<T> GetRunning(T state)
    {
        TSkillState<T> result;
        if (!m_runState.TryGetValue(state, out result) || m_removeState.Contains(state))
            return null;

        return result;
    }
}
