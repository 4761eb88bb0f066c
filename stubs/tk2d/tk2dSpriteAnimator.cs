// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays clips from its library, advancing by Time.deltaTime in Update.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    tk2dSpriteAnimation library;
    int defaultClipId = 0;
    public bool playAutomatically = false;

    [NonSerialized] tk2dSpriteAnimationClip currentClip;
    [NonSerialized] float clipTime;
    [NonSerialized] float clipFps = -1f;
    [NonSerialized] int previousFrame = -1;
    [NonSerialized] bool playing;
    [NonSerialized] bool paused;

    static readonly System.Random random = new System.Random();

    public tk2dSpriteAnimation Library
    {
        get { return library; }
        set { library = value; }
    }

    public tk2dSpriteAnimationClip DefaultClip
    {
        get { return library == null ? null : library.GetClipById(defaultClipId); }
    }

    public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }

    public bool Playing { get { return playing; } }

    public bool Paused
    {
        get { return paused; }
        set { paused = value; }
    }

    public tk2dBaseSprite Sprite { get { return gameObject == null ? null : GetComponent<tk2dBaseSprite>(); } }

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        return library == null ? null : library.GetClipByName(name);
    }

    public int GetClipIdByName(string name)
    {
        return library == null ? -1 : library.GetClipIdByName(name);
    }

    public bool IsPlaying(string name)
    {
        return playing && currentClip != null && currentClip.name == name;
    }

    public bool IsPlaying(tk2dSpriteAnimationClip clip)
    {
        return playing && currentClip != null && currentClip == clip;
    }

    // Replays the current clip, or the default clip when none has been played yet.
    public void Play()
    {
        if (currentClip == null) currentClip = DefaultClip;
        Play(currentClip);
    }

    // An unknown clip name plays nothing.
    public void Play(string name)
    {
        tk2dSpriteAnimationClip clip = GetClipByName(name);
        if (clip != null) Play(clip);
    }

    public void Play(tk2dSpriteAnimationClip clip)
    {
        Play(clip, 0f, -1f);
    }

    public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
    {
        if (clip == null) return;
        float fps = overrideFps > 0f ? overrideFps : clip.fps;

        // As tk2d: playing the clip already playing from its start only updates the fps.
        if (clipStartTime == 0f && IsPlaying(clip))
        {
            clipFps = fps;
            return;
        }

        playing = true;
        currentClip = clip;
        clipFps = fps;
        previousFrame = -1;
        int count = clip.frames == null ? 0 : clip.frames.Length;

        if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single || count == 0)
        {
            clipTime = 0f;
            if (count > 0) SetFrameInternal(0);
            playing = false;
        }
        else if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomFrame || clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomLoop)
        {
            int frame = random.Next(count);
            clipTime = frame;
            SetFrameInternal(frame);
            if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomFrame) playing = false;
        }
        else
        {
            clipTime = clipStartTime * fps;
            UpdateFrame();
        }
    }

    public void Stop()
    {
        playing = false;
    }

    public void StopAndResetFrame()
    {
        if (currentClip != null && currentClip.frames != null && currentClip.frames.Length > 0)
            SetFrameInternal(0);
        clipTime = 0f;
        Stop();
    }

    public void Pause()
    {
        paused = true;
    }

    public void Resume()
    {
        paused = false;
    }

    void Start()
    {
        if (playAutomatically) Play(DefaultClip);
    }

    void Update()
    {
        UpdateAnimation(Time.deltaTime);
    }

    public void UpdateAnimation(float deltaTime)
    {
        if (!playing || paused || currentClip == null) return;
        clipTime += deltaTime * clipFps;
        UpdateFrame();
    }

    void UpdateFrame()
    {
        int count = currentClip.frames == null ? 0 : currentClip.frames.Length;
        if (count == 0) { playing = false; return; }
        int t = (int)clipTime;

        switch (currentClip.wrapMode)
        {
            case tk2dSpriteAnimationClip.WrapMode.Loop:
            case tk2dSpriteAnimationClip.WrapMode.RandomLoop:
                SetFrameInternal(t % count);
                break;

            case tk2dSpriteAnimationClip.WrapMode.LoopSection:
            {
                int loopStart = Math.Min(Math.Max(currentClip.loopStart, 0), count - 1);
                if (t < loopStart) SetFrameInternal(t);
                else SetFrameInternal(loopStart + (t - loopStart) % (count - loopStart));
                break;
            }

            case tk2dSpriteAnimationClip.WrapMode.PingPong:
            {
                if (count == 1) { SetFrameInternal(0); break; }
                int cycle = count * 2 - 2;
                int f = t % cycle;
                SetFrameInternal(f < count ? f : cycle - f);
                break;
            }

            case tk2dSpriteAnimationClip.WrapMode.Once:
                if (t >= count)
                {
                    SetFrameInternal(count - 1);
                    playing = false;
                    OnAnimationCompleted();
                }
                else
                {
                    SetFrameInternal(t);
                }
                break;

            default:
                SetFrameInternal(Math.Min(t, count - 1));
                break;
        }
    }

    void SetFrameInternal(int frame)
    {
        previousFrame = frame;
        tk2dSpriteAnimationFrame def = currentClip.frames[frame];
        if (def == null || def.spriteCollection == null) return;
        tk2dBaseSprite sprite = Sprite;
        if (sprite != null) sprite.SetSprite(def.spriteCollection, def.spriteId);
    }

    /// <summary>
    /// This stub only clears the frame index here and has no completion callback, unlike tk2d,
    /// whose animator also calls its AnimationCompleted delegate when a Once clip ends.
    /// </summary>
    void OnAnimationCompleted()
    {
        previousFrame = -1;
    }
}
