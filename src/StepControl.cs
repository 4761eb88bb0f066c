/*
 * Drives one stage step on a map: a normal, middle-boss or boss step visual, its open mark, a
 * shared effect object, star markers and a lock overlay. The New, Seal and Open methods each call
 * a private per-type method that turns that type's visual on and the others off; they differ only
 * in whether the open mark or the effect is shown, and New also fires the type's rotation "Start"
 * trigger. Init sets the stage index and purchase callback that unlocking and buying later use.
 * Unlocking runs as a two-second coroutine that can end by replaying the step as a new boss step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StepControl : MonoBehaviour
{
    
    public GameObject stageIconBump;
	public GameObject animControl;
    public NumUI stageText;
	public GameObject locked;
    public GameObject boss;
    /// <summary>
    /// Star markers addressed by position through StarAction; an index outside the array throws.
    /// </summary>
    public GameObject[] starAction;
    public StepState normalStep;
    public StepState middleStep;
    public StepState bossStep;
    public Animation lockDefault;
    public GameObject lockObj1;
    public GameObject lockObj2;
    
    public enum STEPTYPE
    {
        NONE,
        NORMAL,
        MIDDLE,
        BOSS,
    }
    
    public delegate void OnPurchaseHandler(int index);

    /// <summary>
    /// Stage number for this step; it is compared with the account's cleared-stage index when the
    /// lock comes off and passed to the purchase callback.
    /// </summary>
    private int stageIndex;
    private OnPurchaseHandler purchaseHandler;

    /// <summary>
    /// Stores the stage index and purchase callback; both keep their defaults until this runs.
    /// </summary>
    public void Init(int index, OnPurchaseHandler handler)
    {
        stageIndex = index;
        this.purchaseHandler = handler;
    }
    
    public void NewBossStep()
    {
        // Effect on and open mark off, then the rotation animator replays from its "Start"
        // trigger.
        this.BossStep(false, true);
        bossStep.rotation.SetTrigger("Start");
    }
    
    public void NewMiddleBossStep()
    {
        this.MiddleBossStep(false, true);
        middleStep.rotation.SetTrigger("Start");
    }
    
    public void NewNormalStep()
    {
        this.NormalStep(false, true);
        normalStep.rotation.SetTrigger("Start");
    }
    
    public void SealBossStep()
    {
        // A sealed step shows the open mark with no effect; the Open variants show neither.
        this.BossStep(true, false);
    }
    
    public void SealNormalStep()
    {
        this.NormalStep(true, false);
    }
    
    public void SealMiddleBossStep()
    {
        this.MiddleBossStep(true, false);
    }
    
    public void OpenBossStep()
    {
        this.BossStep(false, false);
    }
    
    public void OpenNormalStep()
    {
        this.NormalStep(false, false);
    }
    
    public void OpenMiddleBossStep()
    {
        this.MiddleBossStep(false, false);
    }
    
    /// <summary>
    /// showOpenMark sets the open mark and showEffect the effect object; the other two visuals are always switched
    /// off first, so only one stays active.
    /// </summary>
    private void BossStep(bool showOpenMark, bool showEffect)
    {
        normalStep.step.SetActive(false);
        boss.SetActive(true);
        middleStep.step.SetActive(false);
        bossStep.openMark.SetActive(showOpenMark);
        AnimShow(showEffect, STEPTYPE.BOSS);
    }
    
    private void MiddleBossStep(bool showOpenMark, bool showEffect)
    {
        normalStep.step.SetActive(false);
        boss.SetActive(false);
        middleStep.step.SetActive(true);
        middleStep.openMark.SetActive(showOpenMark);
        AnimShow(showEffect, STEPTYPE.MIDDLE);
    }
    
    /// <summary>
    /// No caller passes type, so it stays NONE and AnimShow places the effect at the non-boss
    /// height; MIDDLE is also treated as non-boss there.
    /// </summary>
    private void NormalStep(bool showOpenMark, bool showEffect, STEPTYPE type = STEPTYPE.NONE)
    {
        normalStep.step.SetActive(true);
        boss.SetActive(false);
        middleStep.step.SetActive(false);
        normalStep.openMark.SetActive(showOpenMark);
        AnimShow(showEffect, type);
    }
    
    /// <summary>
    /// Only BOSS lifts the effect to local y 15; every other type puts it at y 0, and the existing
    /// z is kept in both branches.
    /// </summary>
    public void AnimShow(bool show, STEPTYPE type)
    {
        if ( type == STEPTYPE.BOSS ) {
            animControl.transform.localPosition = new Vector3(0, 15, animControl.transform.localPosition.z);
            animControl.SetActive(show);
        }
        else {
            animControl.transform.localPosition = new Vector3(0, 0, animControl.transform.localPosition.z);
            animControl.SetActive(show);
        }
        
    }
    
    public void StarAction(int index, bool show)
    {
        starAction[index].SetActive(show);
    }
    
    /// <summary>
    /// buyState takes priority over show: a bought step just hides the lock, with no unlock
    /// animation.
    /// </summary>
    public void LockedActive(bool show, bool buyState = false)
    {
        if ( buyState == true ) {
            locked.SetActive(false);
        }
        else {
            if ( show == true ) {
                locked.SetActive(true);
            }
            else {
                // Unlocking stops the idle lock animation and hides its two parts before the
                // Animator plays "Start"; the coroutine hides the lock itself later.
                lockDefault.Stop();
                lockObj1.SetActive(false);
                lockObj2.SetActive(false);
        		locked.GetComponent<Animator>().SetTrigger("Start");
                StartCoroutine(OnLockOffStep());
            }
        }
    }
    
    private IEnumerator OnLockOffStep()
    {
        // The lock stays visible for two seconds of the unlock animation before it is hidden.
        yield return new WaitForSeconds(2f);
        locked.gameObject.SetActive(false);
        
        // When the account has cleared at least this stage (for example cleared 5 and this stage
        // 5), the step bumps with the red trigger and replays as a new boss step, whatever type it
        // showed before.
        if ( DataManager.Instance.GetAccountData.clearStageIndex.Value >= stageIndex ) {
			BumpIcon(STEPTYPE.BOSS);
			NewBossStep();
		}
    }
    
    /// <summary>
    /// The bump icon is enabled before its trigger is set; NORMAL plays "Blue", MIDDLE "Yellow",
    /// BOSS "Red", and NONE only enables it.
    /// </summary>
    public void BumpIcon(STEPTYPE type)
    {
        stageIconBump.SetActive(true);
        Animator anim = stageIconBump.GetComponent<Animator>();
        switch ( type )
        {
            case STEPTYPE.NORMAL:
                anim.SetTrigger("Blue");
                break;
            case STEPTYPE.MIDDLE:
                anim.SetTrigger("Yellow");
                break;
            case STEPTYPE.BOSS:
                anim.SetTrigger("Red");
                break;
        }
    }
    
    private void OnPurchase()
    {
        MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04", eSoundType.FX);
        // The table price is divided by 100 and then truncated by the int cast below, so 990
        // becomes 9.9 and is shown as 9.
        float price = (DataManager.Instance.dataTable.st_constant_value[0].StageOpenPrice / 100f);
        // Purchase is passed as the popup's OK handler, so the stage is bought only when the
        // player confirms.
        PopupManager.Instance.OpenPopup("PuchaseByCash", 0, Purchase, null, new object[] { "ST_PURCHASE_0000008", "ST_PURCHASE_0000009", (int)price });
    }
    
    private void Purchase()
    {
        MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_Purchase", eSoundType.FX);
        // With no handler set through Init, confirming only plays the sound.
        if (purchaseHandler != null)
        {
            purchaseHandler(stageIndex);
        }
    }
    
    /// <summary>
    /// Serializable so each step type's objects can be assigned together in the inspector.
    /// </summary>
    [System.Serializable]
    public class StepState
    {
        public GameObject step;
        public Animator rotation;
        public Animator flash;
        public GameObject openMark;
    }
}
