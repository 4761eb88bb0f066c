/*
 * Tests the FSM package on the engine host by building state groups from parts in code. A
 * StateManager holds the pooled groups, and a StateMachine plays them under its own object and
 * shares values keyed by the hash codes of strings, which the actions and conditions read. The
 * first test drives the pool through the TestMachine buttons; the second lets an enemy's AI group
 * move the enemy. The SkillFixtures helpers Part, AddState, Key and NewPath build the pieces.
 */
using System;
using FSM;
using UnityEngine;
using Xunit;
using static Game.Tests.SkillFixtures;

namespace Game.Tests
{
    public class StateMachineTests : EngineTest
    {
        // TestMachine's "State Start" plays the pooled group "StateTest" under its
        // machine: its root state sets a value and moves the unit along a path; once there, the
        // child whose conditions pass (value compare on the button's TestValue, dice, method call;
        // not the hit count) sets an animator trigger and moves the unit linearly to a second path;
        // the group ends and goes back to the pool. "Remove" and "Release" hand a playing group
        // back too; "Release" also clears the machine's values.
        [Fact]
        public void TestMachineButtonsPlayAPooledGroupThroughItsStatesAndBackToThePool()
        {
            new GameObject("GameTimer").AddComponent<GameTimer>();
            PathManager paths = new GameObject("PathManager").AddComponent<PathManager>();
            // Path 0 has three points rising to y 100, and path 1 has one point at (40, 100, 0);
            // the group's pathIndexList of 0 and 1 refers to these entries.
            paths.pathList.Add(NewPath("Path1", new Vector3(0, 0, 0), new Vector3(0, 50, 0), new Vector3(0, 100, 0)));
            paths.pathList.Add(NewPath("Path2", new Vector3(40, 100, 0)));

            StateManager manager = NewStateManager();
            StateGroup group = NewGroup(manager, "StateTest");
            group.gameObject.AddComponent<PathSystem>().pathIndexList = new System.Collections.Generic.List<int> { 0, 1 };

            ValueAction setStep = Part<ValueAction>(group);
            // The value is stored as the bytes of the int 7, which GetIntValue later reads back as
            // 7.
            setStep.key = Key("Step"); setStep.valueType = ValueAction.ValueType.Int; setStep.value = BitConverter.GetBytes(7);
            MoveAction move = Part<MoveAction>(group);
            move.moveType = MoveAction.MoveType.Path; move.moverKey = Key("Mover"); move.pathKey = Key("Path1"); move.time = 0.5f;
            BaseState start = AddState(group, true, setStep, move);
            // waitToFinish keeps the root state until its 0.5 s path move ends, and only then are
            // its children tried.
            start.waitToFinish = true;

            ValueCompareCondition compare = Part<ValueCompareCondition>(group);
            compare.key_A = "TestValue"; compare.type_B = ValueCompareCondition.ValueType.SystemType_Int; compare.key_B = "10";
            DiceCondition dice = Part<DiceCondition>(group);
            // One die with a single face gives the same result on every run, so this condition
            // never makes the test random.
            dice.face = 1; dice.num = 1;
            MethodCallCondition ready = Part<MethodCallCondition>(group);
            ready.key = Key("Ready");
            SetAnimatorValueAction trigger = Part<SetAnimatorValueAction>(group);
            trigger.target = Key("Animator"); trigger.animationKey = "Attack"; trigger.valueType = SetAnimatorValueAction.ValueType.Trigger;
            BossPathMoveLinear linear = Part<BossPathMoveLinear>(group);
            linear.unitKey = Key("Unit"); linear.pathKey = Key("Path2"); linear.time = 0.25f;
            BaseState attack = AddState(group, false, compare, dice, ready, trigger, linear);
            attack.waitToFinish = true;

            HitCountCondition hit = Part<HitCountCondition>(group);
            AddState(group, false, hit, Part<ValueAction>(group));
            // The root's children are state 2, which holds the hit count condition, and state 1,
            // which holds the attack.
            start.childIndex.AddRange(new[] { 2, 1 });

            GameObject unitObject = new GameObject("Unit");
            MovableObject mover = unitObject.AddComponent<MovableObject>();
            BaseUnit unit = unitObject.AddComponent<BaseUnit>();
            Animator animator = unitObject.AddComponent<Animator>();
            GameObject stage = new GameObject("Stage");
            StateMachine machine = stage.AddComponent<StateMachine>();
            stage.AddComponent<TestMachine>().machine = machine;
            Host.Step();

            // Values are keyed by the hash code of a string. Each path is stored under its own
            // key's hash, taken from the PathSystem of the group held by the manager.
            PathSystem pathSystem = manager.StateMap["StateTest".GetHashCode()].GetComponent<PathSystem>();
            for (int i = 0; i < 2; i++)
                machine.SetObjectValue(pathSystem.GetPath(i).key.hashKey, pathSystem.GetPath(i));
            machine.SetObjectValue("Animator".GetHashCode(), animator);
            machine.SetMonoValue("Unit".GetHashCode(), unit);
            machine.SetObjectValue("Mover".GetHashCode(), mover);
            bool readyNow = false;
            // The handler returns the captured local, so setting readyNow to true later lets the
            // method call condition pass.
            machine.SetObjectValue("Ready".GetHashCode(), new MethodCallCondition.OnMethodHandler(() => readyNow));

            Host.ClickGUI("State Start");
            // Two steps let the group attach under the machine and start its root state.
            Host.Step(2);
            StateGroup playing = machine.FindStateGroup("StateTest");
            Assert.Same(stage.transform, playing.transform.parent);
            Assert.Equal(7, machine.GetIntValue("Step".GetHashCode()));
            Host.RunSeconds(0.3f);
            // After 0.3 s of the 0.5 s move, y lies strictly between the two ends; by 0.7 s in
            // total it is exactly 100.
            Assert.InRange(mover.transform.localPosition.y, 1f, 99f);
            Host.RunSeconds(0.4f);
            Assert.Equal(100f, mover.transform.localPosition.y);
            // The trigger is not set yet because readyNow is still false, so no child state has
            // started.
            Assert.False(animator.GetBool("Attack"));

            readyNow = true;
            // Once the method call condition passes, the attack state runs and the group finishes;
            // a state count of 0 means that no group is playing.
            Assert.True(Host.RunUntil(() => machine.GetStateCount() == 0, 120));
            Assert.True(animator.GetBool("Attack"));
            Assert.Equal(new Vector3(40, 100, 0), mover.transform.position);
            // A finished group is placed back under the manager and deactivated.
            Assert.Same(manager.transform, playing.transform.parent);
            Assert.False(playing.gameObject.activeSelf);

            Host.ClickGUI("State Start");
            Host.Step(2);
            Assert.Equal(1, machine.GetStateCount());
            Host.ClickGUI("Remove");
            Host.Step(2);
            Assert.Equal(0, machine.GetStateCount());

            Host.ClickGUI("State Start");
            Host.Step(2);
            machine.RemoveGroup("StateTest");
            machine.AddGroup("StateTest");                 // asked back within the same frame: it plays on
            Host.Step(2);
            Assert.Equal(1, machine.GetStateCount());
            Assert.True(machine.FindStateGroup("StateTest").enabled);
            Host.ClickGUI("Remove");
            Host.Step(2);

            Host.ClickGUI("State Start");
            Host.Step(2);
            playing = machine.FindStateGroup("StateTest");
            Host.ClickGUI("Release");
            Host.Step(2);
            Assert.Equal(0, machine.GetStateCount());
            // After Release, TestValue reads 0 because the machine's values were cleared.
            Assert.Equal(0, machine.GetIntValue("TestValue".GetHashCode()));
            Assert.False(playing.gameObject.activeSelf);
            // Two calls in a row return different groups, so each request hands out its own
            // instance.
            Assert.NotSame(manager.GetStateGroup("StateTest"), manager.GetStateGroup("StateTest"));
        }

        // An enemy's AI group with the paths of its PathSystem (SetStateMachineByPath, as a
        // summon gets them) moves it along the first path by time (CharacterMove), then along the
        // second as offsets from where it stands (SummonEnemyMove); both pick points by FSM.Util.
        [Fact]
        public void EnemyAIMovesItAlongItsPathsWithCharacterMoveThenSummonEnemyMove()
        {
            PathManager paths = new GameObject("PathManager").AddComponent<PathManager>();
            // Down runs at x 100 from y 400 down to 200. Side is used as offsets of 0, 50 and 100
            // along x.
            paths.pathList.Add(NewPath("Down", new Vector3(100, 400, 0), new Vector3(100, 300, 0), new Vector3(100, 200, 0)));
            paths.pathList.Add(NewPath("Side", Vector3.zero, new Vector3(50, 0, 0), new Vector3(100, 0, 0)));
            GameScene(groups: states =>
            {
                StateGroup g = states.transform.Find("EnemyMove").GetComponent<StateGroup>();
                g.gameObject.AddComponent<PathSystem>().pathIndexList = new System.Collections.Generic.List<int> { 0, 1 };
                CharacterMove down = Part<CharacterMove>(g);
                down.moveType = CharacterMove.MoveType.BossPathMove; down.unitKey = Key("Unit"); down.pathKey = Key("Down");
                // TIME speed with ONCE covers the path a single time over 0.5 s.
                down.pathSpeedType = CharacterMove.ePathSpeedType.TIME; down.pathMoveType = CharacterMove.ePathType.ONCE; down.pathSpeedTime = 0.5f;
                BaseState first = AddState(g, true, down);
                first.waitToFinish = true;
                // Child 1 is the SummonEnemyMove state, which is entered after the root's move has
                // finished.
                first.childIndex.Add(1);
                SummonEnemyMove side = Part<SummonEnemyMove>(g);
                side.unitKey = Key("Unit"); side.pathKey = Key("Side"); side.time = 0.5f;
                AddState(g, false, side).waitToFinish = true;
            });
            Enemy enemy = NewEnemy(Vector3.zero);
            enemy.SetStateMachineByPath();
            Host.Step();
            // After one step the enemy stands at Down's first point instead of where it was
            // created at the origin.
            Assert.Equal(new Vector3(100, 400, 0), enemy.transform.position);
            Assert.True(Host.RunUntil(() => enemy.transform.position == new Vector3(100, 300, 0), 30));
            Assert.True(Host.RunUntil(() => enemy.transform.position == new Vector3(100, 200, 0), 30));
            // Side's offsets start from (100, 200, 0), so its last point (100, 0, 0) ends the
            // enemy at (200, 200, 0).
            Assert.True(Host.RunUntil(() => enemy.transform.position == new Vector3(200, 200, 0), 60));
        }
    }
}
