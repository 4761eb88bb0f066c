using System.Collections.Generic;
using FSM;
using UnityEngine;

namespace Game.Tests
{
    /// Builders for what the editor holds in a scene: state groups under a StateManager, states
    /// with their actions and conditions, paths in a PathManager.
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

        /// A component on a new object, its inspector fields set before Awake as a scene holds them.
        public static T Comp<T>(string name, System.Action<T> set = null, Transform parent = null) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.parent = parent;
            T c = go.AddComponent<T>();
            if (set != null) set(c);
            go.SetActive(true);
            return c;
        }

        /// A weapon prefab under Prefabs/Weapon/ with one firing slot a level.
        public static void WeaponPrefab(string name)
        {
            GameObject p = Host.NewPrefab("Prefabs/Weapon/" + name);
            Weapon w = p.AddComponent<Weapon>();
            w.actSlotCount = new[] { 0, 0, 0, 0, 0 };
            w.projectileSlotData = new Weapon.ProjectileSlotData[0];
        }

        /// The game scene's managers and UI as the scene file holds them, and a main pilot created
        /// from the pilot row (level 1 of 5) with the given main skill row.
        public static Character GameScene(int mainSkill = 0, System.Action<StateManager> groups = null)
        {
            GameTimer.Pause = false;
            new GameObject("GameTimer").AddComponent<GameTimer>();
            DataManager data = Comp<DataManager>("DataManager", d => d.dataTable = Resources.Load<DataTable>("DataTable"));
            data.LoadToPlayerPrefabs();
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
            new GameObject("UnitManager").AddComponent<UnitManager>();
            new GameObject("HFEffectManager").AddComponent<HFEffectManager>();
            new GameObject("StageManager").AddComponent<StageManager>();
            new GameObject("SoundManager").AddComponent<SoundManager>().InstanceInit();
            GameSound sound = new GameObject("GameSound").AddComponent<GameSound>();
            UnitControlManager ucm = Comp<UnitControlManager>("UnitControlManager", u =>
            {
                u.lifeUI = Comp<LifeUI>("LifeUI", l => { l.gauge = Make<tk2dUIProgressBar>("Gauge"); l.graph = new GameObject("Graph"); l.curHPText = Make<tk2dTextMesh>("HP"); l.maxHPText = Make<tk2dTextMesh>("MaxHP"); l.storeBtnAnimator = Make<Animator>("Store"); });
                u.chainUI = Comp<ChainUI>("ChainUI", c =>
                {
                    c.skillBtn = Make<tk2dUIItem>("SkillBtn"); c.skillBuyBtn = Make<tk2dUIItem>("SkillBuyBtn"); c.chainStepText = Make<tk2dTextMesh>("ChainStep");
                    c.skillPurchase = Comp<SkillPurchase>("SkillPurchase", sp =>
                    {
                        sp.titleText = Make<tk2dTextMesh>("T"); sp.descriptionText = Make<tk2dTextMesh>("D"); sp.priceText = Make<tk2dTextMesh>("P");
                        sp.conutText = Make<tk2dTextMesh>("C"); sp.freeText = Make<tk2dTextMesh>("F"); sp.priceObject = new GameObject("Price"); sp.countObject = new GameObject("Count");
                    });
                });
                u.charChangeUI = Make<CharacterChange>("CharacterChange");
                u.coinNumUI = Hidden<NumUI>("Coin"); u.scoreNumUI = Hidden<NumUI>("Score");
            });
            Comp<GameSceneManager>("GameSceneManager", g =>
            {
                g.enabled = false;
                g.unitControlManager = ucm; g.gameSound = sound; g.stageManager = StageManager.Instance;
                g.respawnUI = Hidden<RespawnUI>("RespawnUI"); g.resultUI = Hidden<ResultUI>("ResultUI");
            });
            ucm.Init();
            GameObject cam = new GameObject("Camera");
            cam.AddComponent<Camera>();
            ucm.gameCamera = cam.AddComponent<tk2dCamera>();
            new GameObject("InputManager").AddComponent<InputManager>().Init();

            StateManager states = NewStateManager();
            NewGroup(states, "CharacterMove");
            NewGroup(states, "EnemyMove");
            if (groups != null) groups(states);
            Host.Step();
            Character main = Comp<Character>("Pilot", c => { c.gameObject.AddComponent<MovableObject>(); c.mainWeaponSlot = new GameObject("Slot").transform; c.unitObject = c.gameObject.AddComponent<Animator>(); });
            main.Create(pilot, eUnitType.MAINCHARACTER, 0);
            ucm.MainCharacter = main;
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

        static T Hidden<T>(string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        static T Make<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }
    }
}
