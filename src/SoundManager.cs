/*
 * Pools Unity AudioSource players in three lists: tracked players whose index is returned to the
 * caller, one-shot players, and multi players that stop after a set duration. Each list is paired
 * with a queue of idle indexes. Init gives every entry already in the lists its own child
 * GameObject and AudioSource and marks it idle. The Play and Fade methods take an idle index or
 * append a new player, and LateUpdate recycles players that have finished, faded out or run past
 * their time: it stops them, clears their clip and queues their index again. The pause, resume,
 * volume and stop methods walk the lists, and playedClipQueue, emptied each LateUpdate, keeps
 * PlayAudio, PlayMultyAudio and FadePlayAudio from starting the same clip twice in one frame.
 */
using System.Collections.Generic;

using UnityEngine;

public class SoundManager : MonoBehaviour {
	/// <summary>
	/// Tracked players. An entry's index is the id that PlayAudio returns and that Stop(int) and
	/// GetAudioSource accept, so entries are only appended, never removed, until Release clears the
	/// list.
	/// </summary>
	public List<SoundSource>		soundPlayerList;
	/// <summary>
	/// Indexes into soundPlayerList that are free for reuse. Init and OnPlayEnd fill it, PlayAudio
	/// and FadePlayAudio drain it, and Release clears it.
	/// </summary>
	private Queue<int>	playerIdleQueue = null;

	public List<SoundSource>		oneShotSoundList;		// 효과음은 계속 on off되면서 자체 메모리 할당-> 메모리 낭비를 줄이기 위해 무조건 메모리만큼 할당
	/// <summary>
	/// Indexes of idle one-shot players, queued by Init, OnOneShotPlayEnd and LateUpdate, and taken
	/// by PlayOneShotAudio and FadeOneShot.
	/// </summary>
	private Queue<int>		oneShotIdleQueue = null;

	public List<SoundSource> 		multyPlayerList;	// 여러개의 음원을 동시에 듣기 위해 재생 오디오 소스 리스트
	/// <summary>
	/// Indexes of idle multi players, queued by Init, OnMultyPlayEnd and LateUpdate, and taken by
	/// PlayMultyAudio.
	/// </summary>
	private Queue<int>		multyIdleQueue = null;
	
	/// <summary>
	/// Scratch copy of a list's Count, used by LateUpdate's loops and reset by Init.
	/// </summary>
	private int				nPlayerCount           = 0;
	/// <summary>
	/// Shared scratch flag. PlayAudio, FadeOneShot and FadePlayAudio each set it before reading it
	/// within the same call, so its value between calls carries no meaning.
	/// </summary>
	private bool			bCreateNew  = false;
	/// <summary>
	/// Clips started since the last LateUpdate. PlayAudio, PlayMultyAudio and FadePlayAudio refuse
	/// a clip already in it, which keeps one clip from being stacked several times in a single
	/// frame.
	/// </summary>
	private Queue<AudioClip>	playedClipQueue = new Queue<AudioClip>();	

	/// <summary>
	/// Scratch fade progress from 0 to 1, written by CheckFade.
	/// </summary>
	private float	fFadeRate			= 0.0f;

	/// <summary>
	/// Names that PauseAll and ResumeAll skip on tracked players. They are matched against the
	/// player's GameObject name, which PlayAudio and FadePlayAudio set to the clip name.
	/// </summary>
	private string[] exceptPauseNames;

    //==================================================================================
    private static SoundManager instance;
    public static SoundManager Instance {
        get { return instance; }
        private set { instance = value; }
    }

    /// <summary>
    /// Registers this component as the shared instance only when none is set, so the first caller
    /// keeps the slot.
    /// </summary>
    public void InstanceInit() {
        if( Instance == null ) {
            Instance = this;
        }
    }

    void OnDestroy() {
        Instance = null;
    }
    //==================================================================================

    public void Init() {
        // Each list and queue is created only when missing. Lists that already hold entries keep
        // them, and the queues that Release empties without nulling are reused.
        if( oneShotSoundList == null ) {
            oneShotSoundList = new List<SoundSource>();
        }

        if( soundPlayerList == null ) {
            soundPlayerList = new List<SoundSource>();
        }

        if( multyPlayerList == null ) {
            multyPlayerList = new List<SoundSource>();
        }

        if( playerIdleQueue == null ) {
			playerIdleQueue = new Queue<int>();
		}
		
		if( oneShotIdleQueue == null ) {
			oneShotIdleQueue = new Queue<int>();
		}

		if( multyIdleQueue == null ) {
			multyIdleQueue = new Queue<int>();
		}

		// Every existing tracked entry gets a child GameObject named "Empty" and a fresh
		// AudioSource with no clip, and its index is queued as idle; with 3 entries the queue
		// becomes 0, 1, 2.
		int		nMaxCount	= soundPlayerList.Count;
		for( int i = 0; i < nMaxCount; ++i ) {
			GameObject go	= new GameObject();
			
			go.transform.parent	= transform;
			go.name	= "Empty";

			soundPlayerList[i].audio	= go.AddComponent<AudioSource>();
			soundPlayerList[i].audio.clip	= null;
			soundPlayerList[i].bPause	= false;

			playerIdleQueue.Enqueue( i );
		}
		
		nMaxCount	= multyPlayerList.Count;
		for( int i = 0; i < nMaxCount; ++i ) {
			GameObject go	= new GameObject();

			go.transform.parent = transform;
			go.name	= "Empty";
			multyPlayerList[i].audio = go.AddComponent<AudioSource>();
			multyPlayerList[i].audio.clip = null;
			multyPlayerList[i].bPause = false;
			// For a multi player, time is the remaining play duration, which LateUpdate counts
			// down.
			multyPlayerList[i].time = 0.0f;

			multyIdleQueue.Enqueue( i );
		}
		
		for( int i = 0; i < oneShotSoundList.Count; ++i ) {
			GameObject go	= new GameObject();
			
			go.transform.parent	= transform;
			go.name	= "Empty";

			oneShotSoundList[i].audio = go.AddComponent<AudioSource>();
			oneShotSoundList[i].audio.clip	= null;
			oneShotSoundList[i].bPause	= false;
			
			oneShotIdleQueue.Enqueue( i );
		}

		// Resets the per-frame and scratch state, so no clip recorded before Init blocks new
		// plays.
		nPlayerCount = 0;
		playedClipQueue.Clear();
		fFadeRate				= 0.0f;
		bCreateNew	= false;

		// Assigned only here. PauseAll and ResumeAll read it through IsExceptPause, so Init must
		// have run before they are called.
		exceptPauseNames	= new string[3] { "BGM_InGame", "BGM_Boss", "Clash" };
	}

	/// <summary>
	/// Plays clip on a one-shot player. If a one-shot is already playing the same clip it is
	/// restarted; otherwise an idle one-shot is reused, and otherwise a new one is appended. Unlike
	/// PlayAudio it does not consult playedClipQueue, so repeated calls in one frame are allowed,
	/// and each extra call restarts the same player.
	/// </summary>
	public void PlayOneShotAudio( AudioClip clip, eSoundType soundType = eSoundType.FX, float volum = 1.0f ) {
		if( oneShotSoundList == null ) {
			return;
		}

		if( clip == null ) {
			LogManager.Instance.Log( LogManager.eLogType.ERROR, "AudioClip is null!!", "Log.txt", true );
			return;
		}

		// Restarting the existing player keeps one voice per clip. Its type and fade settings stay
		// as they were, and only the volume changes.
		SoundSource source = oneShotSoundList.Find( item => item.audio.clip == clip && item.audio.isPlaying == true );
		if( source != null ) {
			source.audio.Stop();
			source.bPause = false;
			source.audio.volume	= volum;
			source.audio.Play();

			return;
		}

		if( oneShotIdleQueue.Count > 0 ) {
			// A reused idle player takes soundType and NORMAL fade, like a newly created player.
			int nUniqueID = oneShotIdleQueue.Dequeue();

			oneShotSoundList[nUniqueID].audio.Stop();

			if( oneShotSoundList[nUniqueID].audio.clip != clip ) {
				oneShotSoundList[nUniqueID].audio.clip = clip;
			}

			oneShotSoundList[nUniqueID].bPause = false;
			oneShotSoundList[nUniqueID].type		= soundType;
			oneShotSoundList[nUniqueID].fadeType	= eFadeType.NORMAL;
			oneShotSoundList[nUniqueID].fadeTime	= 0.0f;
			oneShotSoundList[nUniqueID].CurrentFadeTime	= 0.0f;
			oneShotSoundList[nUniqueID].audio.volume	= volum;
			oneShotSoundList[nUniqueID].audio.Play();

			return;
		}

		// With no idle one-shot, a new player is appended. It is not queued here and becomes idle
		// only when LateUpdate sees that it has stopped.
		GameObject go	= new GameObject();

		go.transform.parent	= transform;
		go.name	= "Empty";
		source = new SoundSource();
		
		source.audio	= go.AddComponent<AudioSource>();
		source.audio.clip	= clip;
		source.bPause	= false;
		source.type		= soundType;
		source.fadeType	= eFadeType.NORMAL;
		source.fadeTime	= 0.0f;

		source.audio.volume	= volum;
		source.audio.Play();

		oneShotSoundList.Add( source );
	}
	
	/// <summary>
	/// Starts clip on a tracked player and returns its index in soundPlayerList, or -1 when the
	/// clip was already started this frame or clip is null. Once that player is recycled, the same
	/// index can be handed to another clip.
	/// </summary>
	public int PlayAudio( AudioClip clip, bool bLoop, eSoundType soundType = eSoundType.FX, float volum = 1.0f ) {
		// The frame check runs before the null check, so a repeated clip returns -1 without
		// logging an error.
		if( playedClipQueue.Contains( clip ) ) {
			return -1;
		}

		if( clip == null || soundPlayerList == null ) {
			LogManager.Instance.Log( LogManager.eLogType.ERROR, "Clip Null!!", "Log.txt", true );
			return -1;
		}

        bCreateNew	= false;

		int		nPlayerID	= -1;
		if( playerIdleQueue.Count > 0 ) {
			nPlayerID = playerIdleQueue.Dequeue();
        }

		if( nPlayerID == -1 ) {
			bCreateNew = true;
        } else if( soundPlayerList[nPlayerID].audio.isPlaying ) {
			bCreateNew = true;
        }	//재생되는 소리는 무조건 새로 만든다.

		if( bCreateNew == true ) {
			GameObject go	= new GameObject();

			go.transform.parent	= transform;
			go.name	= "Empty";

			SoundSource source	= new SoundSource();
			source.audio		= go.AddComponent<AudioSource>();
			source.audio.clip	= null;
			source.audio.volume	= volum;
			source.bPause		= false;
			source.type	= soundType;

			// With no idle index, the new player takes the index equal to Count before the add:
			// with 4 tracked players and an empty queue, the new one is index 4.
			if( nPlayerID == -1 ) {
				nPlayerID = soundPlayerList.Count;
			}
			
			soundPlayerList.Add( source );
		}

		soundPlayerList[nPlayerID].bPause	= false;
		soundPlayerList[nPlayerID].type		= soundType;
		soundPlayerList[nPlayerID].audio.volume = volum;
		soundPlayerList[nPlayerID].fadeType		= eFadeType.NORMAL;
		soundPlayerList[nPlayerID].fadeTime		= 0.0f;
		// Only on a clip change is the player stopped and renamed to the clip name, and that name
		// is what IsExceptPause checks. With the same clip, Play simply starts it again.
		if( soundPlayerList[nPlayerID].audio.clip != clip ) {
			soundPlayerList[nPlayerID].audio.gameObject.name	= clip.name;
			soundPlayerList[nPlayerID].audio.clip				= clip;
			soundPlayerList[nPlayerID].audio.Stop();
		}
		// loop decides whether LateUpdate ever recycles the player. A looping tracked player is
		// skipped there and stays in use until one of the Stop methods frees it.
		soundPlayerList[nPlayerID].audio.loop	= bLoop;
		soundPlayerList[nPlayerID].audio.Play();
		// Recorded so that a second PlayAudio, PlayMultyAudio or FadePlayAudio call with this clip
		// in the same frame returns early.
		playedClipQueue.Enqueue( clip );

		return nPlayerID;
	}

	/// <summary>
	/// Starts clip on a multi player for time seconds and returns its index in multyPlayerList, or
	/// -1 as PlayAudio does. When time runs out, LateUpdate recycles the player if the clip has
	/// ended; otherwise it lowers the volume by 1.5 per second and recycles the player at zero.
	/// With time 2 and volume 1, the clip plays for 2 s and then fades over about 0.67 s. With the
	/// default time of 0, the fade starts on the first LateUpdate.
	/// </summary>
	public int PlayMultyAudio( AudioClip clip, float time = 0, eSoundType soundType = eSoundType.FX, float volum = 1.0f ) {	//동시에 여러번 재생되면 소리가 커질수 있으니 재생확인을 필수적으로 시켜준다.
		if( playedClipQueue.Contains( clip ) ) {
			return -1;
		}

		if( clip == null || multyPlayerList == null ) {
			LogManager.Instance.Log( LogManager.eLogType.ERROR, "Clip Null!!", "Log.txt", true );
			return -1;
		}
		
		int		nPlayerID	= -1;
		if( multyIdleQueue.Count > 0 ) {
			nPlayerID = multyIdleQueue.Dequeue();
		}

		// Unlike PlayAudio, a dequeued index is used as it is, without checking whether that
		// player is still playing.
		if( nPlayerID == -1 ) {
			GameObject go	= new GameObject();

			go.transform.parent = transform;
			go.name	= "Empty";

			SoundSource source	= new SoundSource();
			source.audio 		= go.AddComponent<AudioSource>();
			source.audio.clip	= null;
			source.bPause		= false;
			source.audio.volume	= volum;
			source.time			= time;
			source.type			= soundType;

			nPlayerID = multyPlayerList.Count;
			
			multyPlayerList.Add( source );
		}

		multyPlayerList[nPlayerID].bPause		= false;
		multyPlayerList[nPlayerID].type			= soundType;
		multyPlayerList[nPlayerID].audio.volume = volum;
		multyPlayerList[nPlayerID].time			= time;
		multyPlayerList[nPlayerID].fadeType		= eFadeType.NORMAL;
		multyPlayerList[nPlayerID].fadeTime		= 0.0f;
		if( multyPlayerList[nPlayerID].audio.clip != clip ) {
			multyPlayerList[nPlayerID].audio.gameObject.name	= clip.name;
			multyPlayerList[nPlayerID].audio.clip				= clip;
			multyPlayerList[nPlayerID].audio.Stop();
		}
		multyPlayerList[nPlayerID].audio.Play();
		playedClipQueue.Enqueue( clip );

		return nPlayerID;
	}
	
	/// <summary>
	/// Linear match of clipName against exceptPauseNames. It returns false for any name not listed,
	/// including the "Empty" name that new players start with.
	/// </summary>
	bool IsExceptPause( string clipName ) {
		for( int i = 0; i < exceptPauseNames.Length; ++i ) {
			if( exceptPauseNames[i] == clipName ) {
				return true;
			}
		}

		return false;
	}

	/** 모든 사운드 멈춤
	*/
	public void PauseAll() {
		// Tracked players whose GameObject name is in exceptPauseNames keep playing, while multi
		// and one-shot players are paused without that check. bPause is what stops LateUpdate from
		// treating a paused, non-playing source as finished and recycling it.
		if( soundPlayerList != null ) {
			int nCount = soundPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( soundPlayerList[i].audio != null && soundPlayerList[i].audio.clip != null  ) {
					if( IsExceptPause( soundPlayerList[i].audio.gameObject.name ) == true ) {
						continue;
					}

					soundPlayerList[i].audio.Pause();
					soundPlayerList[i].bPause	= true;
				}
			}
		}

		if( multyPlayerList != null ) {
			int nCount = multyPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( multyPlayerList[i].audio != null && multyPlayerList[i].audio.clip != null ) {
					multyPlayerList[i].audio.Pause();
					multyPlayerList[i].bPause	= true;
				}
			}
		}

		if( oneShotSoundList != null ) {
			int nCount = oneShotSoundList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( oneShotSoundList[i].audio != null && oneShotSoundList[i].audio.clip != null ) {
					oneShotSoundList[i].audio.Pause();
					oneShotSoundList[i].bPause	= true;
				}
			}
		}
	}
	
	/// <summary>
	/// Only sources of the given type that are currently playing are paused and flagged, so stopped
	/// sources stay unflagged and can still be recycled.
	/// </summary>
	public void PauseAllByType( eSoundType soundType = eSoundType.FX ) {
		if( soundPlayerList != null ) {
			int nCount = soundPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( soundPlayerList[i].audio != null && soundPlayerList[i].audio.clip != null ) {
					if( soundPlayerList[i].type != soundType ) {
						continue;
					}

					if( soundPlayerList[i].audio.isPlaying == false ) {
						continue;
					}

					soundPlayerList[i].audio.Pause();
					soundPlayerList[i].bPause = true;
				}
			}
		}

		if( multyPlayerList != null ) {
			int nCount = multyPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( multyPlayerList[i].audio != null && multyPlayerList[i].audio.clip != null ) {
					if( multyPlayerList[i].type != soundType ) {
						continue;
					}

					if( multyPlayerList[i].audio.isPlaying == false ) {
						continue;
					}

					multyPlayerList[i].audio.Pause();
					multyPlayerList[i].bPause = true;
				}
			}
		}

		if( oneShotSoundList != null ) {
			int nCount = oneShotSoundList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( oneShotSoundList[i].audio != null && oneShotSoundList[i].audio.clip != null ) {
					if( oneShotSoundList[i].type != soundType ) {
						continue;
					}

					if( oneShotSoundList[i].audio.isPlaying == false ) {
						continue;
					}

					oneShotSoundList[i].audio.Pause();
					oneShotSoundList[i].bPause = true;
				}
			}
		}
	}

	/// <summary>
	/// Restores the volume that OffSoundByType saved in orignVolum for sources of soundType.
	/// Tracked players are restored whether or not they play; multi and one-shot players are
	/// restored only while playing, matching the checks in OffSoundByType.
	/// </summary>
	public void OnSoundByType( eSoundType soundType = eSoundType.FX ) {
		if( soundPlayerList != null ) {
			int nCount = soundPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( soundPlayerList[i].audio != null && soundPlayerList[i].audio.clip != null ) {
					if( soundPlayerList[i].type != soundType ) {
						continue;
					}
					
					soundPlayerList[i].audio.volume = soundPlayerList[i].orignVolum;
				}
			}
		}

		if( multyPlayerList != null ) {
			int nCount = multyPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( multyPlayerList[i].audio != null && multyPlayerList[i].audio.clip != null ) {
					if( multyPlayerList[i].type != soundType ) {
						continue;
					}

					if( multyPlayerList[i].audio.isPlaying == false ) {
						continue;
					}

					multyPlayerList[i].audio.volume = multyPlayerList[i].orignVolum;
				}
			}
		}

		if( oneShotSoundList != null ) {
			int nCount = oneShotSoundList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( oneShotSoundList[i].audio != null && oneShotSoundList[i].audio.clip != null ) {
					if( oneShotSoundList[i].type != soundType ) {
						continue;
					}

					if( oneShotSoundList[i].audio.isPlaying == false ) {
						continue;
					}

					oneShotSoundList[i].audio.volume = oneShotSoundList[i].orignVolum;
				}
			}
		}
	}
	
	/// <summary>
	/// Mutes sources of soundType by saving their current volume in orignVolum and setting the
	/// volume to 0. The sources keep playing, so OnSoundByType brings them back: a playing FX
	/// one-shot at 0.8 gets orignVolum 0.8 and volume 0, and OnSoundByType sets it to 0.8 again.
	/// </summary>
	public void OffSoundByType( eSoundType soundType = eSoundType.FX ) {
		if( soundPlayerList != null ) {
			int nCount = soundPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( soundPlayerList[i].audio != null && soundPlayerList[i].audio.clip != null ) {
					if( soundPlayerList[i].type != soundType ) {
						continue;
					}

					soundPlayerList[i].orignVolum	 = soundPlayerList[i].audio.volume;
					soundPlayerList[i].audio.volume = 0.0f;
				}
			}
		}
		
		if( multyPlayerList != null ) {
			int nCount = multyPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( multyPlayerList[i].audio != null && multyPlayerList[i].audio.clip != null ) {
					if( multyPlayerList[i].type != soundType ) {
						continue;
					}

					if( multyPlayerList[i].audio.isPlaying == false ) {
						continue;
					}

					multyPlayerList[i].orignVolum	 = multyPlayerList[i].audio.volume;
					multyPlayerList[i].audio.volume	 = 0.0f;
				}
			}
		}

		if( oneShotSoundList != null ) {
			int nCount = oneShotSoundList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( oneShotSoundList[i].audio != null && oneShotSoundList[i].audio.clip != null ) {
					if( oneShotSoundList[i].type != soundType ) {
						continue;
					}

					if( oneShotSoundList[i].audio.isPlaying == false ) {
						continue;
					}

					oneShotSoundList[i].orignVolum	 = oneShotSoundList[i].audio.volume;
					oneShotSoundList[i].audio.volume = 0.0f;
				}
			}
		}
	}

	/// <summary>
	/// Restarts players that PauseAll flagged, skipping the excepted tracked names that PauseAll
	/// never paused. When SoundState reports that the type's sound is switched off, the volume is
	/// set to 0 before Play, so a muted category resumes silent.
	/// </summary>
	public void ResumeAll() {
		if( soundPlayerList != null ) {
			int nCount = soundPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( soundPlayerList[i].audio != null && soundPlayerList[i].audio.clip != null ) {
					if( IsExceptPause( soundPlayerList[i].audio.gameObject.name ) == true ) {
						continue;
					}

					if( soundPlayerList[i].bPause == false ) {
						continue;
					}

					if( SoundState( soundPlayerList[i].type ) == false ) {
						soundPlayerList[i].audio.volume	= 0.0f;
					}
					soundPlayerList[i].bPause	= false;
					soundPlayerList[i].audio.Play();
				}
			}
		}
		
		if( multyPlayerList != null ) {
			int nCount = multyPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( multyPlayerList[i].audio != null && multyPlayerList[i].audio.clip != null ) {
					if( multyPlayerList[i].bPause == false ) {
						continue;
					}

					if( SoundState( multyPlayerList[i].type ) == false ) {
						multyPlayerList[i].audio.volume	= 0.0f;
					}
					multyPlayerList[i].bPause	= false;
					multyPlayerList[i].audio.Play();
				}
			}
		}

		if( oneShotSoundList != null ) {
			int nCount = oneShotSoundList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( oneShotSoundList[i].audio != null && oneShotSoundList[i].audio.clip != null ) {
					if( oneShotSoundList[i].bPause == false ) {
						continue;
					}

					if( SoundState( oneShotSoundList[i].type ) == false ) {
						oneShotSoundList[i].audio.volume	= 0.0f;
					}
					oneShotSoundList[i].bPause	= false;
					oneShotSoundList[i].audio.Play();
				}
			}
		}
	}

	/// <summary>
	/// Clears bPause on paused sources of soundType and calls Play only when play is true. With
	/// play false the source stays paused but unflagged. The next LateUpdate then sees it as not
	/// playing and recycles it if it is a non-looping tracked player, a one-shot, or a multi player
	/// whose time has run out.
	/// </summary>
	public void ResumeAllByType( eSoundType soundType, bool play = false ) {
		if( soundPlayerList != null ) {
			int nCount = soundPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( soundPlayerList[i].audio != null && soundPlayerList[i].audio.clip != null ) {
					if( soundPlayerList[i].type != soundType ) {
						continue;
					}

					if( soundPlayerList[i].bPause == false ) {
						continue;
					}

					soundPlayerList[i].bPause	= false;
					if( play == true ) {
						soundPlayerList[i].audio.Play();
					}
				}
			}
		}
		
		if( multyPlayerList != null ) {
			int nCount = multyPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( multyPlayerList[i].audio != null && multyPlayerList[i].audio.clip != null ) {
					if( multyPlayerList[i].type != soundType ) {
						continue;
					}

					if( multyPlayerList[i].bPause == false ) {
						continue;
					}

					multyPlayerList[i].bPause	= false;
					if( play == true ) {
						multyPlayerList[i].audio.Play();
					}
				}
			}
		}

		if( oneShotSoundList != null ) {
			int nCount = oneShotSoundList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( oneShotSoundList[i].audio != null && oneShotSoundList[i].audio.clip != null ) {
					if( oneShotSoundList[i].type != soundType ) {
						continue;
					}

					if( oneShotSoundList[i].bPause == false ) {
						continue;
					}

					oneShotSoundList[i].bPause	= false;
					if( play == true ) {
						oneShotSoundList[i].audio.Play();
					}
				}
			}
		}
	}

	/// <summary>
	/// Reads the global on/off settings. FX checks FXSound_On, and every other type, not only
	/// background music, checks BGMSound_On.
	/// </summary>
	private bool SoundState( eSoundType type ) {
		if( type == eSoundType.FX ) {
            if (DataManager.Instance.GetGlobalGameData.FXSound_On == false ) {
				return false;
            }
        }
		else {
            if( DataManager.Instance.GetGlobalGameData.BGMSound_On == false ) {
				return false;
			}
		}

		return true;
	}

	/**
	 * 특정 오디오의 볼륨 조절
	 * @pramar AudioClip clip 오디오 클립
	 * @pramar float fVolum 볼륨
	 */
	public void SetAudioVolume( AudioClip clip, float fVolum ) {
		// Sets the volume on every tracked and multi player holding clip. One-shot players are not
		// touched, and a null clip does nothing.
		if( clip == null ) {
			return;
		}

		if( soundPlayerList != null ) {
			int nCount = soundPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( soundPlayerList[i].audio != null 
					&& soundPlayerList[i].audio.clip != null 
					&& soundPlayerList[i].audio.clip == clip 
				) {
					soundPlayerList[i].audio.volume = fVolum;
				}
			}
		}
		
		if( multyPlayerList != null ) {
			int nCount = multyPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( multyPlayerList[i].audio != null 
					&& multyPlayerList[i].audio.clip != null 
					&& multyPlayerList[i].audio.clip == clip 
				) {
					multyPlayerList[i].audio.volume = fVolum;
				}
			}
		}
	}

	/// <summary>
	/// Maps an index from PlayAudio to its AudioSource. The -1 from a refused PlayAudio, any
	/// out-of-range index and a list nulled by Release all give null.
	/// </summary>
	public AudioSource GetAudioSource( int nIndex ) {
		if( soundPlayerList == null ) {
			return null;
		}

		if( nIndex < 0 ) {
			return null;
		}

		if( soundPlayerList.Count > nIndex ) {
			return soundPlayerList[nIndex].audio;
		}

		return null;
	}

	/// <summary>
	/// Returns a one-shot to the idle queue. Clearing the clip here is what marks the player idle,
	/// so the clip check makes a second call on an idle player do nothing and keeps an index from
	/// being queued twice.
	/// </summary>
	void OnOneShotPlayEnd( int nUniqueID ) {
		if( oneShotSoundList[nUniqueID].audio != null && oneShotSoundList[nUniqueID].audio.clip != null ) {
			oneShotIdleQueue.Enqueue( nUniqueID );
			oneShotSoundList[nUniqueID].audio.Stop();
			oneShotSoundList[nUniqueID].audio.clip   = null;
		}
	}
	
	/// <summary>
	/// Same recycling as OnOneShotPlayEnd for tracked players, called from LateUpdate, Stop(clip)
	/// and Stop(int).
	/// </summary>
	void OnPlayEnd( int nUniqueID ) {
		if( soundPlayerList[nUniqueID].audio != null && soundPlayerList[nUniqueID].audio.clip != null  ) {
			playerIdleQueue.Enqueue( nUniqueID );
			soundPlayerList[nUniqueID].audio.Stop();
			soundPlayerList[nUniqueID].audio.clip = null;
		}
	}

	/// <summary>
	/// Same recycling for multi players, called from Stop(clip) and LateUpdate.
	/// </summary>
	void OnMultyPlayEnd( int nUniqueID ) {
		if( multyPlayerList[nUniqueID].audio != null && multyPlayerList[nUniqueID].audio.clip != null ) {
			multyIdleQueue.Enqueue( nUniqueID );
			multyPlayerList[nUniqueID].audio.Stop();
			multyPlayerList[nUniqueID].audio.clip = null;
		}
	}

	/// <summary>
	/// Stops and recycles every player of all three kinds that holds clip, so all players sharing
	/// the clip are freed at once.
	/// </summary>
	public void Stop( AudioClip clip ) {
		if( clip == null ) {
			return;
		}

		if( oneShotSoundList != null ) {
			int nCount = oneShotSoundList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( oneShotSoundList[i].audio != null 
					&& oneShotSoundList[i].audio.clip != null 
					&& oneShotSoundList[i].audio.clip == clip 
				) {
					OnOneShotPlayEnd( i );
				}
			}
		}

		if( soundPlayerList != null ) {
			int nCount = soundPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( soundPlayerList[i].audio != null 
					&& soundPlayerList[i].audio.clip != null 
					&& soundPlayerList[i].audio.clip == clip 
				) {
					OnPlayEnd( i );
				}
			}
		}

		if( multyPlayerList != null ) {
			int nCount = multyPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( multyPlayerList[i].audio != null
					&& multyPlayerList[i].audio.clip != null
					&& multyPlayerList[i].audio.clip == clip
				) {
					OnMultyPlayEnd( i );
				}
			}
		}
	}

	/// <summary>
	/// Recycles the tracked player at an index from PlayAudio. Negative, out-of-range and
	/// already-idle indexes are ignored, so passing the -1 from a refused PlayAudio does nothing.
	/// </summary>
	public void Stop( int _audioIndex ) {
		if( soundPlayerList == null ) {
			return;
		}

		if( _audioIndex < 0 || soundPlayerList.Count <= _audioIndex ) {
			return;
		}

		if( playerIdleQueue.Contains( _audioIndex ) ) {
			return;
		}

		OnPlayEnd( _audioIndex );
	}

	/// <summary>
	/// Tracked players are recycled at once through Stop(int). One-shot and multi players are only
	/// stopped, and LateUpdate later returns them to their idle queues when its checks find them
	/// stopped. Only soundPlayerList is null-checked, since Init creates all three lists and
	/// Release nulls all three together.
	/// </summary>
	public void StopAll() {
		if( soundPlayerList == null ) {
			return;
		}

		int	nCount	= soundPlayerList.Count;
		for( int i = 0; i < nCount; ++i ) {
			Stop( i );
		}

		nCount	= oneShotSoundList.Count;
		for( int i = 0; i < nCount; ++i ) {
			oneShotSoundList[i].audio.Stop();
		}
		
		nCount	= multyPlayerList.Count;
		for( int i = 0; i < nCount; ++i ) {
			multyPlayerList[i].audio.Stop();
		}
	}
	
	/// <summary>
	/// Stops sources of soundType in all three lists without returning any of them to an idle queue
	/// here.
	/// </summary>
	public void StopAll( eSoundType soundType ) {
		if( soundPlayerList == null ) {
			return;
		}
		
		int	nCount	= soundPlayerList.Count;
		for( int i = 0; i < nCount; ++i ) {
			if( soundPlayerList[i].type != soundType ) {
				continue;
			}
			soundPlayerList[i].audio.Stop();
		}
		nCount	= oneShotSoundList.Count;
		for( int i = 0; i < nCount; ++i ) {
			if( oneShotSoundList[i].type != soundType ) {
				continue;
			}
			oneShotSoundList[i].audio.Stop();
		}

		nCount	= multyPlayerList.Count;
		for( int i = 0; i < nCount; ++i ) {
			if( multyPlayerList[i].type != soundType ) {
				continue;
			}
			multyPlayerList[i].audio.Stop();
		}
	}

	/** 사운드 페이드인, 페이드아웃
	* (다른 함수는 루프에서 제거되었는데 해당 함수만 사용해야 할것 같아서 루프에서 제거를 안했음)
	* @param	eType 페이드 타입( In, Out )
	* @param	float time 페이드 인~아웃 소요 시간
	* @param	eSoundType 사운드 종류
	*/
	public void FadeOneShot( AudioClip clip, eFadeType fadeType, float time, eSoundType soundType = eSoundType.FX ) {
		// Applies a fade to every one-shot already holding clip. Each is set to volume 1; a
		// fade-in then drops it to 0 and restarts it, while a fade-out lets it keep playing for
		// LateUpdate to lower through CheckFade. Only when no one-shot holds clip is a player
		// reused or created, starting at volume 0 for IN and 1 for OUT.
		if( clip == null ) {
			return;
		}

		// Used here as a local flag that stays true only if the loop finds no one-shot holding
		// clip.
		bCreateNew = true;
		if( oneShotSoundList != null ) {
			for( int i = oneShotSoundList.Count, j = 0; j < i; ++j ) {
				if( oneShotSoundList[j].audio == null || oneShotSoundList[j].audio.clip == null ) {
					continue;
				}

				if( oneShotSoundList[j].audio.clip != clip ) {
					continue;
				}

				oneShotSoundList[j].fadeType		= fadeType;
				oneShotSoundList[j].fadeTime		= time;
				oneShotSoundList[j].audio.volume	= 1.0f;

				bCreateNew = false;

				if( fadeType == eFadeType.IN ) {
					oneShotSoundList[j].audio.volume	= 0.0f;
					oneShotSoundList[j].audio.Play();
				}
			}
		}

		// Reached only when no one-shot holds clip. Any player found playing clip keeps its old
		// fade settings and volume, while a player reused from the idle queue takes the new ones.
		if( bCreateNew ) {
			//재생되는 소리는 무조건 새로 만든다.
			SoundSource	source	= oneShotSoundList.Find( item => item.audio.clip == clip && item.audio.isPlaying == true );
			if( source != null ) {
				source.audio.Stop();
				source.audio.Play();

				return;
			}

			if( oneShotIdleQueue.Count > 0 ) {
				int	nUniqueID	= oneShotIdleQueue.Dequeue();

				oneShotSoundList[nUniqueID].audio.Stop();

				if( oneShotSoundList[nUniqueID].audio.clip != clip ) {
					oneShotSoundList[nUniqueID].audio.clip	= clip;
				}

				oneShotSoundList[nUniqueID].bPause		= false;
				oneShotSoundList[nUniqueID].type		= soundType;
				oneShotSoundList[nUniqueID].fadeType	= fadeType;
				oneShotSoundList[nUniqueID].fadeTime	= time;
				oneShotSoundList[nUniqueID].CurrentFadeTime	= 0.0f;
				oneShotSoundList[nUniqueID].audio.volume	= ( fadeType == eFadeType.IN ) ? 0.0f : 1.0f;

				oneShotSoundList[nUniqueID].audio.Play();

				return;
			}

			// A new one-shot is appended without being queued, as in PlayOneShotAudio.
			GameObject go	= new GameObject();
			go.transform.parent	= transform;
			go.name	= "Empty";
			source = new SoundSource();

			source.audio	= go.AddComponent<AudioSource>();
			source.audio.clip					= clip;
			source.bPause						= false;
			source.type							= soundType;
			source.fadeType						= fadeType;
			source.fadeTime						= time;

			if( fadeType == eFadeType.IN ) {
				source.audio.volume = 0.0f;
			}
			else if( fadeType == eFadeType.OUT ) {
				source.audio.volume = 1.0f;
			}

			source.audio.Play();
			oneShotSoundList.Add( source );
		}
	}

    /// <summary>
    /// Tracked-player counterpart of FadeOneShot. Tracked players already holding clip get the new
    /// fade. Only when none does is a player taken from the idle queue or appended, as in
    /// PlayAudio, with the fade, loop and starting volume applied. The playedClipQueue check
    /// applies only to that second path, so refitting a fade to a clip already held is never
    /// refused, and no index is returned.
    /// </summary>
    public void FadePlayAudio(AudioClip clip, eFadeType fadeType, float time, eSoundType soundType = eSoundType.FX, bool loop = false) {
		if( clip == null ) {
			return;
		}

		bCreateNew = true;
		if( soundPlayerList != null ) {
			for( int i = soundPlayerList.Count, j = 0; j < i; ++j ) {
				if( soundPlayerList[j].audio == null || soundPlayerList[j].audio.clip == null ) {
					continue;
				}

				if( soundPlayerList[j].audio.clip != clip ) {
					continue;
				}

				soundPlayerList[j].fadeType		= fadeType;
				soundPlayerList[j].fadeTime		= time;
				// Volume 1 is the starting point for a fade-out; a fade-in overrides it to 0 and
				// restarts the clip.
				soundPlayerList[j].audio.volume = 1.0f;

				bCreateNew = false;

				if( fadeType == eFadeType.IN ) {
					soundPlayerList[j].audio.volume = 0.0f;
					soundPlayerList[j].audio.Play();
				}
			}
		}

		if( bCreateNew ) {
			if( playedClipQueue.Contains( clip ) ) {
				return;
			}

			bCreateNew = false;

			int		nPlayerID	= -1;
			if( playerIdleQueue.Count > 0 ) {
				nPlayerID = playerIdleQueue.Dequeue();
			}

			if( nPlayerID == -1 ) {
				bCreateNew = true;
			} else if( soundPlayerList[nPlayerID].audio.isPlaying ) {
				bCreateNew = true;
			}	//재생되는 소리는 무조건 새로 만든다.

			if( bCreateNew == true ) {
				GameObject go	= new GameObject();

				go.transform.parent	= transform;
				go.name	= "Empty";

				SoundSource	source	= new SoundSource();
				source.audio			= go.AddComponent<AudioSource>();
				source.audio.clip		= null;
				source.bPause			= false;
				source.type				= soundType;
				source.fadeType			= fadeType;
				source.fadeTime			= time;
				if( nPlayerID == -1 ) {
					nPlayerID = soundPlayerList.Count;
				}
				soundPlayerList.Add( source );
			}
			soundPlayerList[nPlayerID].bPause	= false;
			soundPlayerList[nPlayerID].type		= soundType;
			soundPlayerList[nPlayerID].fadeType	= fadeType;
			soundPlayerList[nPlayerID].fadeTime	= time;
			if( soundPlayerList[nPlayerID].audio.clip != clip ) {
				soundPlayerList[nPlayerID].audio.gameObject.name	= clip.name;
				soundPlayerList[nPlayerID].audio.clip				= clip;
				soundPlayerList[nPlayerID].audio.Stop();
			}
			soundPlayerList[nPlayerID].audio.loop	= loop;

			// With NORMAL, the volume is left as the reused or new AudioSource already has it.
			if( fadeType == eFadeType.IN ) {
				soundPlayerList[nPlayerID].audio.volume = 0.0f;
			}
			else if( fadeType == eFadeType.OUT ) {
				soundPlayerList[nPlayerID].audio.volume = 1.0f;
			}

			soundPlayerList[nPlayerID].audio.Play();
			playedClipQueue.Enqueue( clip );
		}
	}

	/// <summary>
	/// Destroys the tracked, one-shot and multi player objects immediately. Afterwards the lists and the
	/// tracked idle queue are null, so Init must run again before playing.
	/// </summary>
	public void Release() {
		// StopAll stops every source before DestroyImmediate removes each player's GameObject, and
		// the AudioSource on it, within this call.
		StopAll();
		if( soundPlayerList != null ) {
			int nCount = soundPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
                if( soundPlayerList[i].audio != null ) {
					DestroyImmediate( soundPlayerList[i].audio.gameObject );
				}
			}
            soundPlayerList.Clear();
        }

		if( oneShotSoundList != null ) {
			int nCount = oneShotSoundList.Count;
			for( int i = 0; i < nCount; ++i ) {
                if( oneShotSoundList[i].audio != null ) {
					DestroyImmediate( oneShotSoundList[i].audio.gameObject );
				}
			}
			oneShotSoundList.Clear();
        }

		if( multyPlayerList != null ) {
			int nCount = multyPlayerList.Count;
			for( int i = 0; i < nCount; ++i ) {
				if( multyPlayerList[i].audio != null ) {
					DestroyImmediate( multyPlayerList[i].audio.gameObject );
				}
			}
			multyPlayerList.Clear();
		}

        if( playerIdleQueue != null ) {
			playerIdleQueue.Clear();
		}
		// oneShotIdleQueue and multyIdleQueue are only cleared, not set to null, so Init reuses
		// them.
		if( oneShotIdleQueue != null ) {
			oneShotIdleQueue.Clear();
		}
		if( multyIdleQueue != null ) {
			multyIdleQueue.Clear();
		}
        // Setting these to null makes later calls that check the lists for null return early.
        // Calls that don't check, such as FadeOneShot's new-player path, depend on Init having run
        // again.
        playerIdleQueue = null;
        soundPlayerList = null;
        oneShotSoundList = null;
        multyPlayerList = null;
    }

	/** 페이드 체크
	 * false가 되면 원샷 사운드 객체 반환, true는 MultyAudio도 완전히 소리가 안들리면 object 반환
	 * @param	SoundSource sound
	 * @return	bool 페이드 상태인지 아닌지
	 */
	bool CheckFade( SoundSource sound ) {
		// Advances a fade by one frame and reports whether the source should stay in use. It
		// returns false for a NORMAL source or when a fade-out completes, and true while a fade
		// runs or when a fade-in completes. Volume is a linear lerp of elapsed over total time:
		// with fadeTime 2 and CurrentFadeTime 0.5 the rate is 0.25, giving volume 0.25 for IN and
		// 0.75 for OUT.
		if( sound == null ) {
			return false;
		}

		if( sound.fadeType == eFadeType.NORMAL ) {
			return false;
		}

		sound.CurrentFadeTime += GameTimer.smoothDeltaTime;
		// Once the elapsed time passes fadeTime, the fade ends: the timer resets, the volume lands
		// on its end value and the source returns to NORMAL, so later frames go through
		// LateUpdate's non-fade checks.
		if( sound.CurrentFadeTime > sound.fadeTime ) {
			sound.CurrentFadeTime = 0.0f;

			if( sound.fadeType == eFadeType.IN ) {
				sound.audio.volume	= 1.0f;
				sound.fadeType		= eFadeType.NORMAL;
				sound.fadeTime		= 0.0f;

				return true;
			}
			else if( sound.fadeType == eFadeType.OUT ) {
				sound.audio.volume	= 0.0f;
				sound.fadeType		= eFadeType.NORMAL;
				sound.fadeTime		= 0.0f;

				return false;
			}
		}

		// When called from LateUpdate, fadeTime is above 0 here, because LateUpdate calls
		// CheckFade only when fadeTime > 0.
		fFadeRate = sound.CurrentFadeTime / sound.fadeTime;

		if( sound.fadeType == eFadeType.IN ) {
			sound.audio.volume = Mathf.Lerp( 0.0f, 1.0f, fFadeRate );
		}
		else if( sound.fadeType == eFadeType.OUT ) {
			sound.audio.volume = Mathf.Lerp( 1.0f, 0.0f, fFadeRate );
		}

		return true;
	}

	/// <summary>
	/// Does all recycling and fade progress once per frame after the Update calls. While
	/// GameTimer.Pause is true it returns before clearing playedClipQueue, so no fades or durations
	/// advance, and a clip started during the pause stays blocked for PlayAudio, PlayMultyAudio and
	/// FadePlayAudio until play resumes.
	/// </summary>
	void LateUpdate() {
        if (GameTimer.Pause == true)
            return;
		
		// Emptied once per frame, which limits the same-clip refusal to a single frame.
		playedClipQueue.Clear();
		if( soundPlayerList != null ) {
			nPlayerCount = soundPlayerList.Count;

			for( int i = 0; i < nPlayerCount; ++i ) {
				if( soundPlayerList[i] == null ) {
					continue;
				}

				if( soundPlayerList[i].bPause ) {
					continue;
				}

				if( soundPlayerList[i].audio == null ) {
					continue;
				}

				// A fading player is kept while CheckFade returns true and is recycled when a
				// fade-out ends. A fade-in that ends switches the player to NORMAL, and the else
				// branch handles it from the next frame.
				if( soundPlayerList[i].fadeType != eFadeType.NORMAL && soundPlayerList[i].fadeTime > 0.0f ) {
					if( CheckFade( soundPlayerList[i] ) == false ) {
						OnPlayEnd( i );
					}
				}
				else {
					// Looping players never end on their own, and a stopped player with no clip is
					// already idle. Only a non-looping player that has stopped and still holds a
					// clip is recycled.
					if( soundPlayerList[i].audio.loop ) {
						continue;
					}

					if( soundPlayerList[i].audio.isPlaying == true || soundPlayerList[i].audio.clip == null ) {
						continue;
					}

					OnPlayEnd( i );
				}
			}
		}

		if( oneShotSoundList != null ) {
			for( int i = 0; i < oneShotSoundList.Count; ++i ) {
				if( oneShotSoundList[i] == null ) {
					continue;
				}

				if( oneShotSoundList[i].bPause ) {
					continue;
				}

				if( oneShotSoundList[i].audio == null ) {
					continue;
				}

				if( oneShotSoundList[i].audio.clip == null ) {
					continue;
				}

				// One-shots are recycled inline with the same steps as OnOneShotPlayEnd. There is
				// no loop check, so a one-shot is freed as soon as it is not playing.
				if( oneShotSoundList[i].fadeType != eFadeType.NORMAL && oneShotSoundList[i].fadeTime > 0.0f ) {
					if( CheckFade( oneShotSoundList[i] ) == false ) {
						oneShotSoundList[i].audio.Stop();
						oneShotSoundList[i].audio.clip = null;
                        oneShotIdleQueue.Enqueue(i);
					}
				}
				else {
					if( oneShotSoundList[i].audio.isPlaying == true ) {
						continue;
					}

					oneShotSoundList[i].audio.Stop();
					oneShotSoundList[i].audio.clip = null;
					oneShotIdleQueue.Enqueue( i );
				}
			}
		}

		if( multyPlayerList != null ) {
			nPlayerCount = multyPlayerList.Count;

			for( int i = 0; i < nPlayerCount; ++i ) {
				
				if( multyPlayerList[i] == null ) {
					continue;
				}
				
				if( multyPlayerList[i].audio == null ) {
					continue;
				}

				if( multyPlayerList[i].audio.clip == null ) {
					continue;
				}

				if( multyPlayerList[i].bPause ) {
					continue;
				}

				// time counts down while the clip plays, and only after it reaches 0 does the
				// player end or fade out. A clip shorter than time stays allocated until the
				// countdown finishes.
				if( multyPlayerList[i].time > 0.0f ) {
					multyPlayerList[i].time -= GameTimer.smoothDeltaTime;
				}
				else {
					//지속시간이 끝기전에 재생이 끝났으면 끝낸다.
					if( multyPlayerList[i].audio.isPlaying == false || multyPlayerList[i].audio.clip == null ) {
						OnMultyPlayEnd( i );
						continue;
					}
					
					// Fades out at 1.5 volume units per second: at a smoothDeltaTime of 0.02, each
					// frame takes off 0.03. The player is stopped and queued on the first frame
					// its volume is no longer above 0.
					if( multyPlayerList[i].audio.volume > 0.0f ) {
						multyPlayerList[i].audio.volume -= 1.5f * GameTimer.smoothDeltaTime;
					} else {
						multyPlayerList[i].audio.Stop();
                        multyPlayerList[i].audio.clip = null;
						multyIdleQueue.Enqueue( i );
                    }
                }
			}
		}
	}
}
