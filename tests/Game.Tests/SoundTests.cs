/*
 * These tests drive SoundManager through the GameSound front end. They play tracked, one-shot and
 * multi players and check their pools, pausing, muting by sound type and fades, all by stepping
 * the engine clock. The last test runs the SetPlayMultySound state action in a StateMachine
 * against a unit's life. Each test makes a DataManager and a GameTimer before it makes the sound
 * objects.
 */
using FSM;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// SoundManager through GameSound, and SetPlayMultySound.
    public class SoundTests : EngineTest
    {
        [Fact]
        public void PlayOneShotPauseResumeAndMuteByTypeFollowTheSwitches()
        {
            DataManager data = Make<DataManager>("DataManager");
            // With effect sounds switched off, one-shot players start at volume 0 while the BGM
            // track stays at 1, as the asserts below check.
            data.GetGlobalGameData.FXSound_On = false;
            Make<GameTimer>("GameTimer");
            GameSound sound = Sound("BGM", "Shot");
            SoundManager manager = SoundManager.Instance;

            // PlayAudio returns a player index, and GetAudioSource maps that index back to its
            // AudioSource.
            AudioSource music = manager.GetAudioSource(sound.PlayAudio("BGM", true, eSoundType.BGM));
            sound.PlayOneShotAudio("Shot");
            AudioSource shot = manager.oneShotSoundList[0].audio;
            Assert.True(music.isPlaying && shot.isPlaying);
            Assert.Equal(1f, music.volume);
            Assert.Equal(0f, shot.volume);

            sound.OffSoundByType(eSoundType.BGM);
            Assert.Equal(0f, music.volume);
            sound.OnSoundByType(eSoundType.BGM);
            Assert.Equal(1f, music.volume);

            sound.PauseAll();
            // A paused player is kept through a second of frames: index 0 still maps to the same
            // source, which resumes in place.
            Host.RunSeconds(1f);
            Assert.False(music.isPlaying);
            Assert.Same(manager.GetAudioSource(0), music);
            sound.ResumeAll();
            Assert.True(music.isPlaying);
        }

        [Fact]
        public void FinishedPlayersGoBackToTheirPoolsAndAreReused()
        {
            Make<DataManager>("DataManager");
            Make<GameTimer>("GameTimer");
            GameSound sound = Sound("Engine", "Beep", "Shot");
            SoundManager manager = SoundManager.Instance;

            // Players whose clips have ended are given back: the tracked one is taken again after
            // the idle one (its index comes back), and the two one-shot players serve two more.
            int first = sound.PlayAudio("Shot");
            sound.PlayOneShotAudio("Beep");
            sound.PlayOneShotAudio("Shot");
            // Two and a half seconds is long enough for the three clips to end, so their players
            // are returned to the pools and the tracked player's clip is cleared.
            Host.RunSeconds(2.5f);
            Assert.Null(manager.GetAudioSource(first).clip);
            sound.PlayAudio("Beep");
            Assert.Equal(first, sound.PlayAudio("Shot"));
            sound.PlayOneShotAudio("Beep");
            sound.PlayOneShotAudio("Shot");
            // The two one-shot players that were freed serve the new pair, so the pool does not
            // grow past two.
            Assert.Equal(2, manager.oneShotSoundList.Count);

            // Held at full volume for its time, then faded out and given back.
            sound.PlayMultyAudio("Engine", 0.5f);
            AudioSource engine = manager.multyPlayerList[0].audio;
            // At 0.45 s the 0.5 s hold has not ended, so the player is still at full volume.
            Host.RunSeconds(0.45f);
            Assert.Equal(1f, engine.volume);
            // The fade-out after the hold ends within 60 frames by clearing the player's clip.
            Assert.True(Host.RunUntil(() => engine.clip == null, 60));

            // A clip that ends within its hold time is given back when the hold ends.
            Assert.Equal(0, sound.PlayMultyAudio("Beep", 3f));
            Host.RunSeconds(3.2f);
            // After 3.2 s the 3 s hold is over and the Beep player has been given back, so Engine
            // takes index 0 again and the list keeps one entry.
            Assert.Equal(0, sound.PlayMultyAudio("Engine", 0f));
            Assert.Single(manager.multyPlayerList);

            // Released and set up again (as the next game scene does), the pools start empty.
            Host.RunSeconds(2.5f);
            // Release followed by Init empties both pools, so the next one-shot makes the only
            // entry and the next multi player gets index 0.
            manager.Release();
            sound.Init();
            sound.PlayOneShotAudio("Beep");
            Assert.Single(manager.oneShotSoundList);
            Assert.Equal(0, sound.PlayMultyAudio("Engine", 0f));
        }

        [Fact]
        public void FadeInRisesToFullAndFadeOutSilencesAndFreesThePlayer()
        {
            Make<DataManager>("DataManager");
            Make<GameTimer>("GameTimer");
            GameSound sound = Sound("BGM");
            SoundManager manager = SoundManager.Instance;

            // The fade starts at volume 0 and takes 1 s to reach full volume. Halfway through it
            // should be near 0.5, and the range leaves room for the frame step.
            sound.FadeIn("BGM", 1f, eSoundPlayType.PLAYAUDIO, eSoundType.BGM, true);
            AudioSource music = manager.GetAudioSource(0);
            Assert.Equal(0f, music.volume);
            Host.RunSeconds(0.5f);
            Assert.InRange(music.volume, 0.4f, 0.6f);
            Host.RunSeconds(0.6f);
            Assert.Equal(1f, music.volume);

            sound.FadeOut("BGM", 1f, eSoundPlayType.PLAYAUDIO, eSoundType.BGM);
            Host.RunSeconds(0.5f);
            Assert.InRange(music.volume, 0.4f, 0.6f);
            Host.RunSeconds(0.6f);
            Assert.Equal(0f, music.volume);
            // A finished fade-out clears the clip and stops the player, which frees it as a
            // tracked player.
            Assert.Null(music.clip);
            Assert.False(music.isPlaying);
        }

        [Fact]
        public void SetPlayMultySoundPlaysWhileItsUnitLives()
        {
            Make<DataManager>("DataManager");
            Make<GameTimer>("GameTimer");
            GameSceneManager game = StageFixtures.GameScene();
            game.enabled = false;                          // its start (the stage) left off
            game.gameSound = Sound("Engine");
            BaseUnit unit = Make<BaseUnit>("Enemy");
            // A life above zero keeps the unit alive, so the action keeps its sound playing.
            unit.GetGameInfo = new GameInfo { life = 10 };
            var action = new GameObject("Action").AddComponent<SetPlayMultySound>();
            action.name = "Engine";
            action.time = 10f;
            StateMachine machine = Make<StateMachine>("Machine");
            // The unit is stored in the machine's values under the hash of "Unit"; the sound then
            // follows that unit's life, as the asserts show.
            machine.SetMonoValue("Unit".GetHashCode(), unit);
            // RunningGroup's root state never leaves, so the sound action stays active until the
            // unit's life drops.
            machine.AddGroup(SkillFixtures.RunningGroup("EngineSound", action));

            Host.RunSeconds(1f);
            AudioSource engine = SoundManager.Instance.multyPlayerList[0].audio;
            Assert.True(engine.isPlaying);
            unit.GetGameInfo.life = -1;
            // Two frames are enough for the action to see the negative life and stop the player,
            // clearing its clip.
            Host.Step(2);
            Assert.False(engine.isPlaying);
            Assert.Null(engine.clip);
        }
    }
}
