/*
 * Plays a named multi-sound when the state begins, if the unit stored under "Unit" exists with
 * life at least zero. Stops that sound on any late update where the unit is missing or its life is
 * below zero.
 */
using UnityEngine;
using FSM;

public class SetPlayMultySound : CustomAction
{	
	public string name;
	public float time;
	
	private BaseUnit unit_;
	
	public override void BeginState ()
	{
		base.BeginState ();
		
		if(GameSceneManager.Instance == null)
		{
			return;
		}
		
		StateMachine sMachine_ = parentState.parentGroup.parentMachine;
		unit_ = sMachine_.GetMonoValue("Unit".GetHashCode()) as BaseUnit;
		
		if(unit_ == null || unit_.GetGameInfo.life < 0)
		{
			return ;
		}
		
		GameSceneManager.Instance.PlayMultyAudio(name, time);
	}

	public override void DoLateUpdate()
	{
		if(GameSceneManager.Instance == null)
		{
			return;
		}
		
		if(unit_ == null || unit_.GetGameInfo.life < 0)
		{
			GameSceneManager.Instance.StopMultyAudio(name);
			return ;
		}
	
	}
}
