using System.Collections.Generic;
using FSM;
using GamePlayer;
using UnityEngine;

namespace Game.Tests
{
    /// Builders for what the editor holds in a scene: state groups under a StateManager, states
    /// with their actions and conditions, paths in a PathManager; and a game scene with no stage
    /// around a pilot of its own.
    public static class SkillFixtures
    {
        public static StateManager NewStateManager()
        {
            return new GameObject("StateManager").AddComponent<StateManager>();
        }

        public static StateGroup NewGroup(StateManager manager, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = manager.transform;
            return go.AddComponent<StateGroup>();
        }

        /// A state of the group; actions and conditions are components on the group's object,
        /// each action's ID its index in the list.
        public static BaseState AddState(StateGroup group, bool root, params Component[] parts)
        {
            BaseState state = new BaseState();
            state.ID = group.stateList.Count;
            state.parentGroup = group;
            foreach (Component c in parts)
            {
                if (c is BaseAction a) { a.ID = state.actionList.Count; state.actionList.Add(a); }
                else state.conditionList.Add((BaseCondition)c);
            }
            group.stateList.Add(state);
            if (root) group.root.Add(state.ID);
            return state;
        }

        /// A state group whose root state keeps running (its only child waits on a condition that
        /// never holds) and runs the given actions.
        public static StateGroup RunningGroup(string name, params BaseAction[] actions)
        {
            StateGroup group = new GameObject(name).AddComponent<StateGroup>();
            AddState(group, true, actions).childIndex.Add(1);
            AddState(group, false, Part<BaseCondition>(group));
            return group;
        }

        public static T Part<T>(StateGroup group) where T : Component
        {
            return group.gameObject.AddComponent<T>();
        }

        public static HashCodePair Key(string name)
        {
            return new HashCodePair { hashKey = name.GetHashCode() };
        }

        public static Path NewPath(string key, params Vector3[] points)
        {
            Path p = new Path { key = Key(key), transPos = points, transRot = new List<Quaternion>(), transScale = new List<Vector3>() };
            foreach (Vector3 _ in points) { p.transRot.Add(Quaternion.identity); p.transScale.Add(Vector3.one); }
            return p;
        }

        /// A weapon prefab under Prefabs/Weapon/ with one firing slot a level.
        public static void WeaponPrefab(string name)
        {
            GameObject p = Host.NewPrefab("Prefabs/Weapon/" + name);
            Weapon w = p.AddComponent<Weapon>();
            w.actSlotCount = new[] { 0, 0, 0, 0, 0 };
            w.projectileSlotData = new Weapon.ProjectileSlotData[0];
        }

        /// The game scene as StageFixtures lays it out, its manager's start (the stage) left off, and
        /// a main pilot created from a pilot row of its own (level 1 of 5) with the given main skill row.
        public static Character GameScene(int mainSkill = 0, System.Action<StateManager> groups = null)
        {
            GameTimer.Pause = false;
            DataManager data = StageFixtures.KeptManagers();
            data.GetInGameData.subCharIndex = 0;           // no partner
            data.dataTable.st_constant_value.Clear();
            data.dataTable.st_constant_value.Add(new DataTable.ST_CONSTANT_VALUE { MaxLevel = 5, SkillPrice = 30 });
            var five = new List<int> { 1, 1, 1, 1, 1 };
            var pilot = new DataTable.ST_CHARACTER { Index = 1, Life = new List<int> { 100, 100, 100, 100, 100 }, AttackPower = new List<int> { 10, 20, 30, 40, 50 },
                AttackSpeed = new List<float> { 1, 1, 1, 1, 1 }, WeaponName = "Gun", ShotType = 1, ShotCount = five, SkipTime = new List<float> { 0, 0, 0, 0, 0 }, MainSkillIndex = mainSkill, PropertyDamage = 2 };
            data.dataTable.st_character.Clear();
            data.dataTable.st_character.Add(pilot);
            var none = new UpgradeInfo { Value = new double[] { 0, 0, 0, 0, 0 } };
            data.dataTable.st_upgrade_pilot.Clear();
            data.dataTable.st_upgrade_pilot.Add(new DataTable.ST_UPGRADE_PILOT { Index = 1, Fuel = none, Power = none, Property = none, StarSkill = new List<StarSkillInfo>() });
            WeaponPrefab("Gun");
            GameSceneManager game = StageFixtures.GameScene();
            game.enabled = false;
            game.soundManager.InstanceInit();
            game.unitControlManager.Init();
            game.inputManager.Init();

            NewGroup(StateManager.Instance, "EnemyMove");
            if (groups != null) groups(StateManager.Instance);
            Host.Step();
            Character main = Scenes.Build<Character>("Pilot", c => { c.cutInIndex = 1; c.gameObject.AddComponent<MovableObject>(); c.mainWeaponSlot = new GameObject("Slot").transform; c.unitObject = c.gameObject.AddComponent<Animator>(); });
            main.Create(pilot, eUnitType.MAINCHARACTER, 0);
            game.unitControlManager.MainCharacter = main;
            data.GetInGameData.MaxLife();
            main.Show(true);
            main.SetAttack(true);
            return main;
        }

        /// An enemy from its prefab under Prefabs/Enemy/ and its row, created by UnitManager at pos.
        public static Enemy NewEnemy(Vector3 pos, int life = 100)
        {
            if (Resources.Load("Prefabs/Enemy/Drone") == null)
            {
                GameObject p = Host.NewPrefab("Prefabs/Enemy/Drone");
                p.AddComponent<StateMachine>(); p.AddComponent<MovableObject>(); Enemy pe = p.AddComponent<Enemy>();
                pe.unitObject = p.AddComponent<Animator>(); pe.aiName = "EnemyMove"; p.layer = StageFixtures.EnemyLayer;
                p.AddComponent<CircleCollider2D>().radius = 20;
            }
            var one = new List<int> { 1 };
            var row = new DataTable.ST_ENEMY { Index = 1, PrefabName = "Drone", Life = new List<int> { life }, AttackPower = one, AttackSpeed = new List<float> { 1 },
                ShotCount = one, SkipTime = new List<float> { 0 }, DashSpeed = new List<float> { 0 }, Item = new List<int>(), GainExp = one, GainScore = one };
            Enemy e = UnitManager.Instance.CreateEnemy(row, eUnitType.ENEMY);
            e.transform.position = pos;
            e.gameObject.SetActive(true);
            return e;
        }
    }
}
