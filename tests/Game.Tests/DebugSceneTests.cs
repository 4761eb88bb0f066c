/*
 * Debug scenes are driven as a player would use them: DesignDataTable seeds in-game data and
 * rewrites a stage prefab when its object is activated, BackgroundTest's GUI buttons start and
 * switch a GameBackground, and tk2dUIDemo2Controller's Next button cycles a window layout through
 * presets. Components are added to inactive objects and filled in first, so their start code sees
 * the finished fields.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// The debug scenes, from their Awake and their buttons (TestMachine's in StateMachineTests).
    public class DebugSceneTests : EngineTest
    {
        [Fact]
        public void DesignDataTableSeedsTheStageAndRewritesStage100InSelectMode()
        {
            GameObject stage = Host.NewPrefab("Prefabs/Stage/Stage100");
            StageGroup group = stage.AddComponent<StageGroup>();
            // The stale entry shows the list is replaced, not appended to: only Phase7 is expected
            // afterwards.
            group.nodeNameList = new List<string> { "Old" };
            StageNode phase = Host.NewPrefab("Prefabs/StagePhase/Phase7").AddComponent<StageNode>();

            var go = new GameObject("DesignDataTable");
            // Kept inactive until every field is set; the activation below is what runs its start
            // code.
            go.SetActive(false);
            DesignDataTable design = go.AddComponent<DesignDataTable>();
            // Its data points at a new DataManager, which the asserts then reach through
            // DataManager.Instance.
            design.data = Make<DataManager>("DataManager").gameObject;
            design.mainPilotIndex = 2;
            design.subPilotIndex = 3;
            design.e = DesignDataTable.E.SELECT;
            design.node = new[] { phase };
            go.SetActive(true);

            GlobalData.InGameData game = DataManager.Instance.GetInGameData;
            Assert.Equal(2, game.mainCharIndex);
            Assert.Equal(3, game.subCharIndex);
            Assert.Equal(100, game.stageSelectIndex);
            Assert.Equal(new[] { "Phase7" }, group.nodeNameList);
            Assert.Same(stage, Resources.Load("prefabs/Stage/Stage100"));   // as StageManager.Init loads it
        }

        [Fact]
        public void BackgroundTestStartsTheBackgroundAndChangesItsLoop()
        {
            GameObject bgPrefab = Host.NewPrefab("prefabs/StageBackGround/BG");
            GameBackground bg = bgPrefab.AddComponent<GameBackground>();
            bg.speedLine = new SpriteRenderer[0];
            // Three inactive tiles, each 400 high, under the prefab; loop 0 uses tiles 0 and 1 and
            // loop 1 uses tile 2, so which tiles are active shows the loop in play.
            bg.map = new BackgroundNode[3];
            for (int i = 0; i < 3; i++)
            {
                var tile = new GameObject("Tile" + i);
                tile.SetActive(false);
                bg.map[i] = tile.AddComponent<BackgroundNode>();
                bg.map[i].height = 400;
                bg.map[i].layer = new Transform[0];
                bg.map[i].transform.parent = bgPrefab.transform;
            }
            bg.loopInfo = new List<GameBackground.BGLoopInfo> {
                new GameBackground.BGLoopInfo { indexArray = new[] { 0, 1 } },
                new GameBackground.BGLoopInfo { indexArray = new[] { 2 } } };

            Make<GameTimer>("GameTimer");
            GameSceneManager game = StageFixtures.GameScene();
            game.enabled = false;                          // its start (the stage) left off
            StageManager manager = game.stageManager;
            StageGroup group = new GameObject("Stage1").AddComponent<StageGroup>();
            group.backGround = "BG";
            group.nodeNameList = new List<string>();
            // One shared empty list serves all three index lists; the group names only its
            // background.
            group.enemyIndex = group.bigEnemyIndex = group.bossIndex = new List<int>();
            manager.groupList = new[] { group };
            Make<BackgroundTest>("BackgroundTest").manager = manager;
            // A step lets BackgroundTest start before its buttons are pressed.
            Host.Step();

            Host.ClickGUI("Start");
            Host.Step();
            // Found by the clone name the instantiated prefab receives.
            GameBackground shown = GameObject.Find("BG(Clone)").GetComponent<GameBackground>();
            Assert.True(shown.gameObject.activeSelf);
            Assert.True(shown.map[0].gameObject.activeSelf && shown.map[1].gameObject.activeSelf);

            Host.ClickGUI("Change Index");
            // The switch to loop 1 takes frames, so the test waits up to 120 for tile 2 rather
            // than a single step.
            Assert.True(Host.RunUntil(() => shown.map[2].gameObject.activeSelf, 120));
            Host.ClickGUI("PlayEventStage");
            Host.Step();
            Assert.True(shown.map[2].gameObject.activeSelf);
        }

        [Fact]
        public void Demo2ControllerStepsThroughItsLayoutPresets()
        {
            Make<tk2dCamera>("Camera");
            tk2dUILayout layout = Make<tk2dUILayout>("Window");
            // The starting bounds are kept to check that the presets wrap back to them.
            Vector3 startMin = layout.GetMinBounds(), startMax = layout.GetMaxBounds();
            tk2dUIDemo2Controller demo = Make<tk2dUIDemo2Controller>("Demo");
            demo.windowLayout = layout;
            tk2dUIItem next = Make<tk2dUIItem>("Next");
            next.sendMessageTarget = demo.gameObject;
            next.SendMessageOnClickMethodName = "NextButtonPressed";
            Host.Step();

            // Two clicks and 30 steps reach the preset with bounds of plus or minus (0.8, 0.7);
            // four more reach one with a max of (960, 640), and the seventh click returns to the
            // starting bounds.
            next.SimulateClick();
            next.SimulateClick();
            Host.Step(30);
            Assert.Equal(new Vector3(-0.8f, -0.7f, 0), layout.GetMinBounds());
            Assert.Equal(new Vector3(0.8f, 0.7f, 0), layout.GetMaxBounds());

            for (int i = 0; i < 4; i++) { next.SimulateClick(); Host.Step(30); }
            Assert.Equal(new Vector3(960, 640, 0), layout.GetMaxBounds());
            next.SimulateClick();
            Host.Step(30);
            Assert.Equal(startMin, layout.GetMinBounds());
            Assert.Equal(startMax, layout.GetMaxBounds());
        }
    }
}
