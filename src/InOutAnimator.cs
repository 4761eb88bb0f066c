/*
 * Plays a background transition on one of several Animator objects and calls back at its midpoint
 * and at its end. BackgroundAnimation stores the target stage, the event stage and both handlers
 * in fields. It then starts either BackGroundChange, which reads those fields, or
 * BackGroundAlphaAni when the index is out of range. Init should run first so that every animator
 * starts hidden.
 */
using UnityEngine;
using System.Collections;

// *********************************************
// @file                InOutAnimator.cs
// @brief               배경 Animation
// @history             2014/02/27 - initRelease(배경 전환 Animation 구현하기)
// *********************************************
public class InOutAnimator :MonoBehaviour
{   
    public delegate void OnAnimationEventHandler(StageGroup stage, EventStageGroup eventStage);

    public Animator[]                   animator;       //배경화면 전환 Animation
    public OnAnimationEventHandler      onBackgroundChange;         //배경 변경시 발생하는 EventHandler
    public OnAnimationEventHandler      onBackgroundChangeComplete; //배경 변경 완료시 발생하는 EventHandler

    private StageGroup              cur_group       = null;
    private EventStageGroup         cur_e_Group     = null;
    /// <summary>
    /// Holds -1 until BackgroundAnimation sets it; BackGroundChange indexes animator with it.
    /// </summary>
    private int                     animatorIndex   = -1;

    public void Init()
    {
        for (int x = 0; x < animator.Length; ++x)
        {
            animator[x].gameObject.SetActive(false);
        }
    }

    //배경화면 Change Animation
    //index: animator의 배열 index
    //onBackgroundChangeDelegate: animator 파괴 직전에 배경화면 변환할 delegate handler
    public void BackgroundAnimation(int index, StageGroup stage, EventStageGroup eventStage, OnAnimationEventHandler onBackgroundChangeDelegate, OnAnimationEventHandler onBackgroundChangeCompleteDelegate)
    {
        animatorIndex                   = index;
        cur_group                       = stage;
        cur_e_Group                     = eventStage;
        onBackgroundChange              = onBackgroundChangeDelegate;
        onBackgroundChangeComplete      = onBackgroundChangeCompleteDelegate;

        // The index must lie in 0..Length-1; with 3 animators, for example, an index of 3 or -1
        // takes the alpha path and never touches the array.
        if (animator == null || animator.Length <= animatorIndex || animatorIndex < 0)
        {
            StartCoroutine(BackGroundAlphaAni(1, 0, 1));
        }
        else
        {
            animator[ animatorIndex ].gameObject.SetActive(true);

            StartCoroutine(BackGroundChange());
        }
    }
    
    /// <summary>
    /// Sets Type 1, waits 0.5 s, fires onBackgroundChange, sets Type 2, waits 0.5 s, fires
    /// onBackgroundChangeComplete, then hides the animator, so one run lasts about a second.
    /// Another BackgroundAnimation call during that second replaces the fields this coroutine
    /// reads.
    /// </summary>
    IEnumerator BackGroundChange()
    {
        animator[animatorIndex].SetInteger("Type", 1);
        yield return new WaitForSeconds(0.5f);

        if(onBackgroundChange != null)
            onBackgroundChange(cur_group, cur_e_Group);
        animator[animatorIndex].SetInteger("Type", 2);
        yield return new WaitForSeconds(0.5f);

        if(onBackgroundChangeComplete != null)
            onBackgroundChangeComplete(cur_group, cur_e_Group);


        animator[ animatorIndex ].gameObject.SetActive(false);
    }

    IEnumerator BackGroundAlphaAni(float time, float from, float to)
    {
        yield return 0;
    }
}
