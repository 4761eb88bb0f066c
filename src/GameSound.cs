/*
 * Plays game audio by clip name, resolving each name to an AudioClip from the serialized list and
 * passing the clip to SoundManager.Instance. Init must run first: it builds the name table that
 * every name-based call uses, then stops all sound. The play calls pass a 0 or 1 factor from
 * SoundState, which is read from the global BGM and FX flags in DataManager. Release empties the
 * list and sets it to null. After that, the name-based calls return early.
 */
using UnityEngine;
using System.Collections.Generic;
using GlobalData;

public class GameSound : MonoBehaviour
{
    public enum eFileType
    {
        OGG,
        MP3,
        WAV
    }

    //	인게임 int 인덱스 방식을 탈피, string 네임 방식으로 사운드를 재생하도록 리팩토링 2013.6.8
    //	클라에서도 json 형식, enum 열거자를 이용하던 방식 탈피
    //	사운드 리스팅
    public List<AudioClip> audioClipList = new List<AudioClip>();

    /// <summary>
    /// Filled only by Init and keyed by AudioClip.name. GetAudioClip(string) reads only this table,
    /// so a clip added to the list after Init cannot be found by name.
    /// </summary>
    Dictionary<string, AudioClip> m_audioTable = new Dictionary<string, AudioClip>();

    public void Init()
    {
        SoundManager.Instance.Init();

        //	클립 리스트가 비어있으면 리스트 생성
        if (audioClipList == null)
		{
            audioClipList = new List<AudioClip>();
		}

        for (int i = 0; i < audioClipList.Count; i++)
        {
            // When two clips share a name, the later one in the list overwrites the earlier one.
            m_audioTable[audioClipList[i].name] = audioClipList[i];
        }

        //	해당 시점에서 기존의 모든 사운드 리셋
        StopAll();
    }

    /// <summary>
    /// Appends an extension to a path, for example "bgm/title" with MP3 gives "bgm/title.mp3". A
    /// value outside the three enum members falls back to ".ogg".
    /// </summary>
    private string GetFullPathByFileType(string fullPath, eFileType fileType)
    {
        switch (fileType)
        {
            case eFileType.OGG:
                fullPath += ".ogg";
                break;

            case eFileType.MP3:
                fullPath += ".mp3";
                break;

            case eFileType.WAV:
                fullPath += ".wav";
                break;

            //	기본은 OGG 파일
            default:
                fullPath += ".ogg";
                break;

        }


        return fullPath;
    }

    /// <summary>
    /// Returns null for a name that is not in the table, and every caller treats that as "do
    /// nothing".
    /// </summary>
    AudioClip GetAudioClip(string name)
    {
        if (m_audioTable.ContainsKey(name))
		{
            return m_audioTable[name];
		}

        return null;
    }


    AudioClip GetAudioClip(int index)
    {
        if (audioClipList == null)
        {
            return null;
        }

        // Rejects indexes past the end. A negative index is not checked here.
        if (index >= audioClipList.Count)
        {
            return null;
        }

        return audioClipList[index];
    }

    public void PlayOneShotAudio(string name, eSoundType soundType = eSoundType.FX)
    {
        // After Release the list is null, so this check turns a play call into a no-op instead of
        // a lookup.
        if (audioClipList == null)
            return;

        AudioClip audioClip = GetAudioClip(name);
        if (audioClip == null)
            return;

        SoundManager.Instance.PlayOneShotAudio(audioClip, soundType, SoundState(soundType));
    }

    /// <summary>
    /// Returns -1 when the list was released or the name is unknown. Otherwise it returns whatever
    /// SoundManager.PlayAudio returns.
    /// </summary>
    public int PlayAudio(string name, bool bLoop = false, eSoundType soundType = eSoundType.FX)
    {
        if (audioClipList == null)
            return -1;

        AudioClip audioClip = GetAudioClip(name);
        if (audioClip == null)
            return -1;

        return SoundManager.Instance.PlayAudio(audioClip, bLoop, soundType, SoundState(soundType));
    }

	public int PlayMultyAudio(string name, float time, eSoundType soundType = eSoundType.FX)
	{
		if (audioClipList == null)
            return -1;

        AudioClip audioClip = GetAudioClip(name);
        if (audioClip == null)
            return -1;

		return SoundManager.Instance.PlayMultyAudio(audioClip, time, soundType, SoundState(soundType));
	}
    public void SetAudioVolume(string name, float fVolum, eSoundType soundType = eSoundType.FX)
    {
        if (audioClipList == null)
            return;

        AudioClip audioClip = GetAudioClip(name);
        if (audioClip == null)
            return;

        // When the flag for this sound type is off, the volume is forced to zero. For example, 0.7
        // on FX with FXSound_On false is sent as 0.
        if (SoundState(soundType) == 0f)
        {
            fVolum = 0f;
        }

        SoundManager.Instance.SetAudioVolume(audioClip, fVolum);
    }

    public void Stop(int _audioIndex)
    {
        if (audioClipList == null)
            return;

        // The index is passed straight to SoundManager without checking it against the clip list.
        SoundManager.Instance.Stop(_audioIndex);
    }
    public void Stop(string name)
    {
        if (audioClipList == null)
            return;

        AudioClip audioClip = GetAudioClip(name);
        if (audioClip == null)
            return;

        SoundManager.Instance.Stop(audioClip);
    }

    public void PauseAll()
    {
        SoundManager.Instance.PauseAll();
    }

	public void ResumeAll()
	{
		SoundManager.Instance.ResumeAll();
	}
	
	public void PauseAllByType(eSoundType soundType = eSoundType.FX)
    {
        SoundManager.Instance.PauseAllByType(soundType);
    }

    public void ResumeAllByType(eSoundType soundType = eSoundType.FX, bool playSound = false)
    {
        SoundManager.Instance.ResumeAllByType(soundType, playSound);
    }

    public void OnSoundByType(eSoundType soundType = eSoundType.FX)
    {
        SoundManager.Instance.OnSoundByType(soundType);
    }

    public void OffSoundByType(eSoundType soundType = eSoundType.FX)
    {
        SoundManager.Instance.OffSoundByType(soundType);
    }


    public void StopAll()
    {
        SoundManager.Instance.StopAll();
    }

    public void StopAll(eSoundType soundType)
    {
        SoundManager.Instance.StopAll(soundType);
    }

	/// <summary>
	/// Unlike PlayAudio, the fades do not pass the SoundState factor. A playType other than ONESHOT
	/// or PLAYAUDIO does nothing.
	/// </summary>
	public void FadeIn(string name, float time, eSoundPlayType playType = eSoundPlayType.PLAYAUDIO, eSoundType soundType = eSoundType.FX, bool loop = false)
	{
		if (audioClipList == null)
			return;

        AudioClip audioClip = GetAudioClip(name);
        if (audioClip == null)
            return;

		switch(playType)
		{
			case eSoundPlayType.ONESHOT:
                SoundManager.Instance.FadeOneShot(audioClip, eFadeType.IN, time, soundType);
				break;
			case eSoundPlayType.PLAYAUDIO:
                SoundManager.Instance.FadePlayAudio(audioClip, eFadeType.IN, time, soundType, loop);
				break;
		}
	}
	
	public void FadeOut(string name, float time, eSoundPlayType playType = eSoundPlayType.PLAYAUDIO, eSoundType soundType = eSoundType.FX)
	{
		if (audioClipList == null)
			return;

        AudioClip audioClip = GetAudioClip(name);
        if (audioClip == null)
            return;

        switch (playType)
        {
            case eSoundPlayType.ONESHOT:
                SoundManager.Instance.FadeOneShot(audioClip, eFadeType.OUT, time, soundType);
                break;
            case eSoundPlayType.PLAYAUDIO:
                // A fade-out is always started with looping off.
                SoundManager.Instance.FadePlayAudio(audioClip, eFadeType.OUT, time, soundType,false);
                break;
        }
	}
	
    /// <summary>
    /// Sets each entry to null, then clears the list and drops it. The name table is left as it
    /// was, but the null list makes the name-based methods return before they use it.
    /// </summary>
    public void	Release()
    {    	
   		if (audioClipList != null)
		{
			for (int i = 0; i < audioClipList.Count; i++)
			{	
                if (audioClipList[i] == null)
                    continue;

                audioClipList[i] = null;
            }
			
			audioClipList.Clear();
		}

        audioClipList = null;
    }

	/// <summary>
	/// Returns 0 when the sound type is muted and 1 otherwise. FX reads FXSound_On, and every other
	/// type reads BGMSound_On.
	/// </summary>
	float SoundState(eSoundType type)
	{
		if (type == eSoundType.FX)
		{
			if (!DataManager.Instance.GetGlobalGameData.FXSound_On)
			{
				return 0.0f;
			}
		}
		else
		{
			if (!DataManager.Instance.GetGlobalGameData.BGMSound_On)
			{
				return 0.0f;
			}

		}


		return 1.0f;
	}

}
