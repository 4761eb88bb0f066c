/*
 * Checks the effect and log helpers in the test host. HFEffectManager is given prefabs by hand,
 * makes their copies in Init, and the tests follow those pooled copies through play, timed return,
 * reuse and StopEffect. A billboard is checked after one frame against a rotated camera.
 * LogManager is checked against the file it writes beside the data folder, and its static folder
 * is set back afterwards so other tests keep their path.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// HFEffectManager, HFAutoRelease, HFBillboard; LogManager.
    public class EffectAndLogTests : EngineTest
    {
        [Fact]
        public void PreCreatedEffectsPlayAtAPlaceAndReturnAfterTheirTime()
        {
            GameObject fx = Host.NewPrefab("Effects/BoomFx");
            ParticleSystem particle = fx.AddComponent<ParticleSystem>();
            // 0.5 s, so the particle copy is back in the pool by the 0.6 s check while the sprite
            // clip still plays.
            particle.duration = 0.5f;
            fx.AddComponent<HFAutoRelease>();
            GameObject hit = Host.NewPrefab("Effects/HitFx");
            tk2dSpriteAnimator sprite = hit.AddComponent<tk2dSpriteAnimator>();
            // Played once, so HFAutoRelease puts the sprite copy away when the clip ends, after
            // 0.6 s but before 1.1 s of play.
            Host.AddClip(sprite, "Hit", 24, 24, tk2dSpriteAnimationClip.WrapMode.Once);
            hit.AddComponent<HFAutoRelease>();
            HFEffectManager effects = Make<HFEffectManager>("HFEffectManager");
            effects.hfEffectSystems = new List<HFEffectSystem> { new HFEffectSystem {
                effectName = "Boom",
                hfParticleSystems = new List<HFParticleSystem> { new HFParticleSystem { particleSystem = particle } },
                hfSpriteSystems = new List<HFSpriteSystem> { new HFSpriteSystem { spriteAnimator = sprite } } } };
            effects.Init();
            Host.Step();

            var place = new Vector3(3, 4, 0);
            Effect played = effects.PlayEffect("Boom", false, null, place, Vector3.zero, Vector3.one);
            Assert.Equal(place, played.particles[0].transform.position);
            Assert.Equal(place, played.sprites[0].transform.position);
            Assert.True(played.particles[0].GetComponent<ParticleSystem>().isPlaying && played.sprites[0].Playing);

            // Past the 0.5 s duration: the particle copy has been put away, the sprite copy not
            // yet.
            Host.RunSeconds(0.6f);
            Assert.False(played.particles[0].activeSelf);
            Assert.True(played.sprites[0].gameObject.activeSelf);
            // 1.1 s in all, enough for the sprite clip to finish.
            Host.RunSeconds(0.5f);
            Assert.False(played.sprites[0].gameObject.activeSelf);

            // The copies from the first play come back active, so a second play reuses the pooled
            // objects instead of making new ones.
            effects.PlayEffect("Boom", true, null, place, Vector3.zero, Vector3.one);
            Assert.True(played.particles[0].activeSelf && played.sprites[0].gameObject.activeSelf);
        }

        [Fact]
        public void StopEffectReturnsEveryPartOfAnEffectToThePool()
        {
            ParticleSystem smoke = Host.NewPrefab("Effects/SmokeFx").AddComponent<ParticleSystem>();
            ParticleSystem fire = Host.NewPrefab("Effects/FireFx").AddComponent<ParticleSystem>();
            HFEffectManager effects = Make<HFEffectManager>("HFEffectManager");
            effects.hfEffectSystems = new List<HFEffectSystem> { new HFEffectSystem {
                effectName = "Blaze",
                hfParticleSystems = new List<HFParticleSystem> { new HFParticleSystem { particleSystem = smoke }, new HFParticleSystem { particleSystem = fire } },
                hfSpriteSystems = new List<HFSpriteSystem>() } };
            effects.Init();

            Effect played = effects.PlayEffect("Blaze", false, null, Vector3.zero, Vector3.zero, Vector3.one);
            // GameObject.Find sees only active objects, so these finds show both copies out of the
            // pool and the nulls after StopEffect show both put back.
            Assert.NotNull(GameObject.Find("SmokeFx"));
            Assert.NotNull(GameObject.Find("FireFx"));
            effects.StopEffect(played);
            Assert.Null(GameObject.Find("SmokeFx"));
            Assert.Null(GameObject.Find("FireFx"));
        }

        [Fact]
        public void BillboardSitsOnItsParentAndFacesTheCamera()
        {
            UnitControlManager units = Make<UnitControlManager>("UnitControlManager");
            units.gameCamera = Make<tk2dCamera>("GameCamera");
            Quaternion view = Quaternion.Euler(20, 0, 30);
            units.gameCamera.transform.rotation = view;
            GameObject parent = new GameObject("Unit");
            parent.transform.position = new Vector3(5, 6, 0);
            HFBillboard board = Make<HFBillboard>("Billboard");
            board.transform.parent = parent.transform;
            // Offset by (1, 1, 1) inside its parent, yet after one frame it must sit exactly on
            // the parent at (5, 6, 0).
            board.transform.localPosition = new Vector3(1, 1, 1);

            Host.Step();

            Assert.Equal(parent.transform.position, board.transform.position);
            // Facing the camera means the billboard's forward is the camera's back and its up the
            // camera's up, each within 1e-4.
            Assert.True(Vector3.Distance(view * Vector3.back, board.transform.forward) < 1e-4f);
            Assert.True(Vector3.Distance(view * Vector3.up, board.transform.up) < 1e-4f);
        }

        [Fact]
        public void LogManagerWritesItsFileInTheLogFolderBesideTheDataFolder()
        {
            // With the data folder at folder/Game_Data, the log is expected in folder/Log, its
            // sibling.
            Host.SetDataPath(Path.Combine(folder, "Game_Data"));
            LogManager.Instance.Init();
            try
            {
                // The last argument decides whether the line reaches the file: true here, false on
                // the next call, which the single-line assert below confirms.
                LogManager.Instance.Log(LogManager.eLogType.WARNING, "save failed", "Log.txt", true);
                LogManager.Instance.Log(LogManager.eLogType.NORMAL, "not kept", "Log.txt", false);
            }
            finally
            {
                // The log folder is kept in a static: point it back at the folder the other tests use.
                Host.SetDataPath(folder);
                LogManager.Instance.Init();
            }

            string[] lines = File.ReadAllLines(Path.Combine(folder, "Log", "Log.txt"));
            Assert.Single(lines);
            // Only the end of the line is checked, so whatever LogManager writes before the level
            // tag is not pinned down.
            Assert.EndsWith("  [WARNING] save failed", lines[0]);
        }
    }
}
