/*
 * These builders assemble in code what the scenes and prefabs hold: the kept Init managers, the
 * game scene's managers and UI, and the stage, phase, unit, weapon, projectile and item prefabs.
 * Wire walks a component's public fields by reflection. Through Make and Makeable it fills empty
 * references with new child objects, up to a depth limit. Root builds each hierarchy inactive and
 * then activates it, so components wake only once they are wired. StartStage runs everything in a
 * fixed order: kept managers, unit prefabs, stage prefabs, the game scene and an optional hook. It
 * then steps frames until the first phase has begun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using FSM;
using UnityEngine;

namespace Game.Tests
{
    /// Builds what the game scene and its prefabs would hold: the Init scene's kept managers, the
    /// game scene's managers and UI, and the stage, phase, unit, weapon, projectile and item prefabs.
    public static class StageFixtures
    {
        // Layers of the prefabs (eUnitType numbering).
        public const int PlayerLayer = 10, EnemyLayer = 12, BossLayer = 15, ItemCatchLayer = 20;

        /// Sets a component's inspector references that are still empty to new child objects of
        /// the field's type, as a scene file would hold them (arrays and lists get four).
        public static void Wire(object target, Transform under, int depth = 2, int count = 4)
        {
            // Only public instance fields are visited. Fields hidden from the inspector and
            // readonly fields are skipped in the next step.
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.IsDefined(typeof(HideInInspector)) || f.IsInitOnly) continue;
                Type t = f.FieldType;
                object v = f.GetValue(target);
                // Null string arrays always get ten names, whatever count is. For example, a field
                // "clips" gets "clips0" to "clips9".
                if (t == typeof(string[]) && v == null)
                {
                    string[] names = new string[10];
                    for (int i = 0; i < 10; i++) names[i] = f.Name + i;
                    f.SetValue(target, names);
                }
                else if (t.IsArray && Makeable(t.GetElementType()) && v == null)
                {
                    // Arrays are filled only when null, so an array set before Wire, even an empty
                    // one, is left as it is.
                    Array a = Array.CreateInstance(t.GetElementType(), count);
                    for (int i = 0; i < count; i++) a.SetValue(Make(t.GetElementType(), f.Name + i, under, depth), i);
                    f.SetValue(target, a);
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Makeable(t.GetGenericArguments()[0]))
                {
                    // Lists are topped up rather than replaced: a list already holding one item
                    // with count 4 gets three more, named field + "1" to field + "3".
                    IList list = (IList)(v ?? Activator.CreateInstance(t));
                    for (int i = list.Count; i < count; i++) list.Add(Make(t.GetGenericArguments()[0], f.Name + i, under, depth));
                    f.SetValue(target, list);
                }
                else if (v == null && Makeable(t))
                {
                    f.SetValue(target, Make(t, f.Name, under, depth));
                }
            }
        }

        /// <summary>
        /// Makeable accepts three kinds of type: GameObject and Transform, serializable plain
        /// classes of the game's assembly that have a parameterless constructor, and concrete
        /// components outside the excluded kinds below.
        /// </summary>
        static bool Makeable(Type t)
        {
            if (t == typeof(GameObject) || t == typeof(Transform)) return true;
            // Plain serializable classes are created with Activator and then wired in turn, so
            // their own references are filled too.
            if (t.IsClass && t.IsSerializable && t.Assembly == typeof(GameSceneManager).Assembly && !typeof(Component).IsAssignableFrom(t)
                && t.GetConstructor(Type.EmptyTypes) != null) return true;
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return false;
            // Units, colliders, state machines and managers are built on purpose, never by default.
            return !typeof(BaseUnit).IsAssignableFrom(t) && !typeof(Collider2D).IsAssignableFrom(t)
                && !typeof(Collider).IsAssignableFrom(t) && t.Namespace != "FSM" && t != typeof(Weapon)
                && !t.Name.EndsWith("Manager") && t != typeof(GameSound);
        }

        /// <summary>
        /// Make creates one value for a field. A plain object is built in memory and its fields are
        /// wired under the same parent. A GameObject, Transform or component gets a new child
        /// object named after the field.
        /// </summary>
        static object Make(Type t, string name, Transform under, int depth)
        {
            if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
            {
                object plain = Activator.CreateInstance(t);
                // Plain objects are wired at one depth less, but always: the depth check below
                // only stops the wiring of components.
                Wire(plain, under, depth - 1);
                return plain;
            }
            GameObject go = Child(name, under);
            if (t == typeof(GameObject)) return go;
            if (t == typeof(Transform)) return go.transform;
            Component c = go.AddComponent(t);
            // A sprite animator plays the sprite beside it.
            if (c is tk2dSpriteAnimator) go.AddComponent<tk2dSprite>();
            // Depth bounds the recursion. Wire at depth 2 makes a component and wires it at depth
            // 1, which wires its own components at depth 0; those get no further fields. At depth
            // 0, Wire creates the components and stops.
            if (depth > 0 && c is MonoBehaviour) Wire(c, go.transform, depth - 1);
            return c;
        }

        /// <summary>
        /// The layer defaults to 0, and a null parent leaves the object at the scene root.
        /// </summary>
        public static GameObject Child(string name, Transform under, int layer = 0)
        {
            var go = new GameObject(name);
            go.layer = layer;
            if (under != null) go.transform.parent = under;
            return go;
        }

        /// <summary>
        /// The setter runs right after AddComponent, before Add returns, so it can read loop
        /// variables at their current values.
        /// </summary>
        public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            T c = go.AddComponent<T>();
            if (set != null) set(c);
            return c;
        }

        /// Builds a hierarchy with its components asleep, then wakes it as a loaded scene would.
        public static GameObject Root(string name, Action<Transform> build)
        {
            // The root stays inactive while build adds children and components, so their Awake
            // calls wait until SetActive(true), after every reference is set.
            GameObject root = Child(name, null);
            root.SetActive(false);
            build(root.transform);
            root.SetActive(true);
            return root;
        }

        // ---------- the Init scene's objects, kept across scenes ----------

        public static DataManager KeptManagers()
        {
            DataManager data = GamePlayer.Scenes.BuildData();
            Root("Managers", r =>
            {
                // The DataManager is moved under the Managers root so that DontDestroyOnLoad on
                // that root keeps it as well.
                data.transform.parent = r;
                Add<GameTimer>(Child("GameTimer", r));
                Add<CameraManager>(Child("CameraManager", r), c => Wire(c, c.transform, 0));
                GameObject pm = Child("PopupManager", r);
                // BlockBox is created inactive, and before the PopupManager, which is wired only
                // at depth 0.
                Child("BlockBox", pm.transform).SetActive(false);
                Add<PopupManager>(pm, p => Wire(p, pm.transform, 0));
            });
            UnityEngine.Object.DontDestroyOnLoad(data.transform.parent.gameObject);
            // The account and in-game data are initialised after the kept root is set up, and
            // before the selections below overwrite the stage, pilot and partner indexes.
            data.GetAccountData.Init();
            data.GetInGameData.Init();
            data.GetInGameData.stageSelectIndex = 1;
            data.GetInGameData.mainCharIndex = 1;
            data.GetInGameData.subCharIndex = 2;
            data.GetAccountData.AddCharacterList(2);
            return data;
        }

        /// A popup prefab the PopupManager opens by key.
        public static T Popup<T>(string key, int count = 4) where T : Component
        {
            // The popup prefab is wired one level deep with count entries per array or list. It is
            // then registered by key, so PopupManager.Instance must already exist, as it does
            // after KeptManagers.
            GameObject p = Host.NewPrefab("Popups/" + key);
            T c = p.AddComponent<T>();
            Wire(c, p.transform, 1, count);
            PopupManager.Instance.prefabList.Add(new PopupManager.KeyPair { key = key, prefab = p });
            return c;
        }

        // ---------- prefabs ----------

        public static void StagePrefabs(params string[] phases)
        {
            GameObject stage = Host.NewPrefab("prefabs/Stage/Stage1");
            Add<StageGroup>(stage, g =>
            {
                // The stage's node names are the phase names in the order given, which are also
                // the prefab names Phase registers.
                g.nodeNameList = new List<string>(phases);
                g.dropItemTableIndex = new[] { 1, 1, 1 };
                g.enemyIndex = new List<int>();
                g.bigEnemyIndex = new List<int>();
                g.bossIndex = new List<int>();
            });
            Add<GameBackground>(Host.NewPrefab("prefabs/StageBackGround/Space_BG"), b =>
            {
                // The empty map array is set before Wire, so Wire leaves it and only fills the
                // background's other null references.
                b.map = new BackgroundNode[0];
                b.loopInfo = new List<GameBackground.BGLoopInfo>();
                Wire(b, b.transform, 0);
            });
        }

        /// A phase prefab: a StateMachine with its StageNode, and one state group whose state
        /// holds the given create action.
        public static void Phase(string name, Action<GameObject> addCreateAction)
        {
            GameObject phase = Host.NewPrefab("Prefabs/StagePhase/" + name);
            phase.AddComponent<StageNode>();
            GameObject groupObj = Child(name + "Group", phase.transform);
            StateGroup group = groupObj.AddComponent<StateGroup>();
            GameObject actionObj = Child("Create", groupObj.transform);
            addCreateAction(actionObj);
            // The single state keeps the default ID, and the group's root entry of 0 points at it
            // as the first entry of stateList.
            var state = new BaseState { parentGroup = group };
            // Every BaseAction the callback added to the Create child becomes an action of that
            // one state.
            state.actionList.AddRange(actionObj.GetComponents<BaseAction>());
            group.stateList.Add(state);
            group.root.Add(0);
        }

        /// <summary>
        /// Each create action gets its own state value key. For example, Enemies(2) uses the hashes
        /// of "Enemy0" and "Enemy1".
        /// </summary>
        public static Action<GameObject> Enemies(int count)
        {
            return go =>
            {
                for (int i = 0; i < count; i++)
                    Add<CreateEnemyAction>(go, a => { a.enemyIndex = 1; a.level = 1; a.stateValueKey.hashKey = ("Enemy" + i).GetHashCode(); a.enemyType = BaseAction.EnemyType.GROUP; });
            };
        }

        public static Action<GameObject> ABoss()
        {
            return go => Add<CreateBossAction>(go, a => { a.bossIndex = 1; a.level = 1; a.stateValueKey.hashKey = "Boss".GetHashCode(); a.enemyType = BaseAction.EnemyType.GROUP; });
        }

        /// A pilot prefab (Prefabs/Character/name) with its slots and colliders.
        public static void PilotPrefab(string pilot)
        {
            GameObject p = Host.NewPrefab("Prefabs/Character/" + pilot);
            p.layer = PlayerLayer;
            GameObject slot = Child("MainWeaponSlot", p.transform);
            // The item catcher sits on its own layer with a 40-unit circle, twice the 20-unit hit
            // circle on the pilot's object.
            GameObject catcher = Child("ItemCatch", p.transform, ItemCatchLayer);
            Add<Character>(p, c =>
            {
                c.aiName = "";
                c.cutInIndex = 1;
                c.mainPosition = new Vector3(240, 100, 0);
                c.subPosition = new Vector3(200, 80, 0);
                c.mainWeaponSlot = slot.transform;
                c.rushEffectSlot = Child("RushSlot", p.transform).transform;
                c.boosterSlot = Child("BoosterSlot", p.transform).transform;
                Child("Booster", c.boosterSlot);
                c.unitObject = Add<Animator>(Child("Body", p.transform));
                c.addWeaponSlot = Child("AddWeaponSlot", p.transform).transform;
                c.collisionCollider = Add<CircleCollider2D>(p, k => k.radius = 20);
                c.itemCollisionCollider = Add<CircleCollider2D>(catcher, k => k.radius = 40);
                c.subWeaponSlot = new Transform[0];
            });
        }

        public static void UnitPrefabs()
        {
            foreach (string pilot in new[] { "Pilot1", "Pilot2" })
                PilotPrefab(pilot);

            GameObject gun = Host.NewPrefab("Prefabs/Weapon/PilotGun");
            GameObject muzzle = Child("Muzzle", gun.transform);
            muzzle.transform.localPosition = new Vector3(0, 60, 0);
            Add<Weapon>(gun, w =>
            {
                w.weaponLaunchType = eWeaponLaunchType.NORMAL;
                // The gun has four levels, each firing one slot: the four entries of each
                // per-level array below belong to the single muzzle.
                w.actSlotCount = new[] { 1, 1, 1, 1 };
                w.projectileSlotData = new[] { new Weapon.ProjectileSlotData
                {
                    slot = muzzle.transform, projectilePrefabName = new[] { "Bullet", "Bullet", "Bullet", "Bullet" },
                    projectileMoveSpeed = new float[] { 1000, 1000, 1000, 1000 }, projectileDamageRadius = new float[4], destroyTime = 0.2f,
                } };
            });

            // Bullets hit within a 5-unit circle, and the gun fires them at 1000 per level.
            ProjectilePrefab("Bullet", 5);

            GameObject boss = Host.NewPrefab("Prefabs/Boss/Boss1");
            boss.layer = BossLayer;
            Add<Boss>(boss, b =>
            {
                b.aiName = "";
                b.enemyPart = new Boss.PartInfo[0];
                b.bossWeaponInfo = new Boss.BossWeaponInfo[0];
                b.boosterInfo = new Boss.BoosterInfo[0];
                b.actChangeGoalCount = new int[0];
                b.skillIndex = new int[0];
                b.itemIndex = new List<int>();
                b.itemCount = new List<int>();
                // The boss's one hit area is a 100 by 100 box. Its part, weapon, booster and skill
                // arrays are empty but not null.
                b.collisionCollider = new Collider2D[] { Add<BoxCollider2D>(boss, k => k.size = new Vector2(100, 100)) };
                b.unitObject = Add<Animator>(Child("Body", boss.transform));
            });

            GameObject scoreItem = Host.NewPrefab("Prefabs/Projectile/FX_ScoreItem");
            Add<Projectile>(scoreItem, b => { b.aiName = ""; b.unitObject = Add<Animator>(Child("Body", scoreItem.transform)); });

            GameObject enemy = Host.NewPrefab("Prefabs/Enemy/Enemy1");
            enemy.layer = EnemyLayer;
            Add<Enemy>(enemy, e =>
            {
                e.aiName = "";
                Add<BoxCollider2D>(enemy, k => k.size = new Vector2(40, 40));
                e.lifeUI = Add<EnemyLifeUI>(Child("LifeUI", enemy.transform), l => Wire(l, l.transform, 0));
            });

            foreach (string name in new[] { "Coin", "Fuel", "Score", "PowerUp", "FullPower", "WideLaser", "Magnet" })
            {
                GameObject item = Host.NewPrefab("Prefabs/Item/" + name);
                // Coin maps to COIN_1 and Score maps to SCORE; every other name, such as "Magnet",
                // is a plain ITEM.
                eItemType type = name == "Coin" ? eItemType.COIN_1 : name == "Score" ? eItemType.SCORE : eItemType.ITEM;
                Add<Item>(item, i => { i.aiName = ""; i.itemType = type; Add<CircleCollider2D>(item, k => k.radius = 10); });
            }
        }

        /// A projectile prefab under Prefabs/Projectile/ with a hit circle of that radius.
        public static Projectile ProjectilePrefab(string name, float radius)
        {
            GameObject p = Host.NewPrefab("Prefabs/Projectile/" + name);
            return Add<Projectile>(p, b => { b.aiName = ""; b.mainCollider = Add<CircleCollider2D>(p, k => k.radius = radius); });
        }

        /// A big enemy of row 1, shown on the stage.
        public static BigEnemy BigEnemy()
        {
            GameObject p = Host.NewPrefab("Prefabs/BigEnemy/BigOne");
            Add<BigEnemy>(p, b => { b.aiName = ""; b.bigEnemyWeaponInfo = new BigEnemy.BigEnemyWeaponInfo[0]; Add<BoxCollider2D>(p, k => k.size = new Vector2(60, 60)); });
            // Once the prefab is registered, the unit manager creates the big enemy from row 1 of
            // the big enemy table, which the DataManager must hold.
            BigEnemy big = UnitManager.Instance.CreateBigEnemy(DataManager.Instance.GetBigEnemyTable(1));
            big.transform.position = new Vector3(400, 500, 0);
            big.Show(true);
            return big;
        }

        // ---------- the game scene ----------

        public static GameSceneManager GameScene()
        {
            // Root runs build synchronously, so game is set inside it before the method returns.
            GameSceneManager game = null;
            Root("GameScene", r =>
            {
                GameObject fsm = Child("StateManager", r);
                // The CharacterMove group is created before the StateManager is added, so it
                // already sits under the manager's object.
                Add<StateGroup>(Child("CharacterMove", fsm.transform));
                Add<StateManager>(fsm);

                StageManager stage = Add<StageManager>(Child("StageManager", r), s =>
                {
                    // The arrays are set empty first because Wire only fills null arrays; this
                    // keeps Wire from building stage groups or clear conditions.
                    s.groupList = new StageGroup[0];
                    s.clearCondition = new StateGroup[0];
                    Wire(s, s.transform, 0);
                });
                UnitManager units = Add<UnitManager>(Child("UnitManager", r));
                // The unit control manager is wired at the default depth of 2, so its references
                // get two nested levels of children.
                UnitControlManager control = Add<UnitControlManager>(Child("UnitControlManager", r), u => Wire(u, u.transform));
                InputManager input = Add<InputManager>(Child("InputManager", r));
                HFEffectManager effects = Add<HFEffectManager>(Child("HFEffectManager", r), e => e.hfEffectSystems = new List<HFEffectSystem>());
                SoundManager sound = Add<SoundManager>(Child("SoundManager", r), s => Wire(s, s.transform, 0));
                GameSound gameSound = Add<GameSound>(Child("GameSound", r));
                game = Add<GameSceneManager>(Child("GameSceneManager", r), g =>
                {
                    g.stageManager = stage;
                    g.unitManager = units;
                    g.unitControlManager = control;
                    g.inputManager = input;
                    g.effectManager = effects;
                    g.soundManager = sound;
                    g.gameSound = gameSound;
                    g.gameStoreUI = Add<GameStoreUI>(Child("GameStoreUI", g.transform), s =>
                    {
                        // A count of 3 gives the shop's arrays and lists three entries. Skill
                        // indexes 43 + i then number the items 43, 44 and 45, and each toggle's
                        // on-state object is its item's skill object.
                        Wire(s, s.transform, 1, 3);            // the shop's three items
                        for (int i = 0; i < 3; i++)
                        {
                            s.skillInfo[i].skillIndex = 43 + i;
                            s.toggleBtn[i].onStateGO = s.skillInfo[i].skill;
                        }
                        // The group's own press areas pick the index; the item toggles show the choice.
                        var areas = new tk2dUIToggleButton[3];
                        // The three press areas are registered with the toggle group, so the group
                        // has an index to select for each item.
                        for (int i = 0; i < 3; i++) areas[i] = Add<tk2dUIToggleButton>(Child("Area" + i, s.toggleGroup.transform));
                        s.toggleGroup.AddNewToggleButtons(areas);
                    });
                    // The manager is wired after its managers and shop are assigned, so Wire
                    // leaves those and fills only its other empty references.
                    Wire(g, g.transform);
                    g.gamePropertyStoreUI.name = "GamePropertyStoreUI";
                    g.respawnUI.time = 9;
                    // Shown only when opened.
                    foreach (Component c in new Component[] { g.gameStoreUI, g.rewardPopup, g.countImage, g.confirmPopup.transform })
                        c.gameObject.SetActive(false);
                });
            });
            return game;
        }

        /// Everything a stage needs, then the game scene, run until the first phase plays.
        public static GameSceneManager StartStage(params string[] phases)
        {
            // With no hook, the stage starts exactly as the two-argument overload does after its
            // build steps.
            return StartStage(null, phases);
        }

        /// The same, with what the test changes (the kept data, the scene's state groups) before
        /// the scene's first frame.
        public static GameSceneManager StartStage(Action beforeStart, params string[] phases)
        {
            KeptManagers();
            UnitPrefabs();
            StagePrefabs(phases);
            GameSceneManager game = GameScene();
            // The hook runs after the scene is built but before any frame is stepped, so its
            // changes are in place for the first Start calls.
            if (beforeStart != null) beforeStart();
            // Up to 600 frames are stepped until the stage's current group exists and has advanced
            // past step 0; the result is not checked.
            Host.RunUntil(() => StageManager.Instance.CurrentGroup != null && StageManager.Instance.CurrentGroup.CurrentStep > 0, 600);
            return game;
        }

        /// Frames at the engine's pace (1/60 s of wall clock each), for the countdowns the game
        /// times with DateTime ticks.
        public static bool RunPaced(Func<bool> condition, int maxFrames)
        {
            // Each frame sleeps 16 ms before it tests the condition: 200 frames give about 3.2 s
            // of wall clock.
            return Host.RunUntil(() => { System.Threading.Thread.Sleep(16); return condition(); }, maxFrames);
        }

        /// <summary>
        /// This reads the current node of the stage's current group, so it needs a stage that has
        /// started.
        /// </summary>
        public static StageNode Node { get { return StageManager.Instance.CurrentGroup.CurrentNode; } }

        /// <summary>
        /// This is the main character the unit control manager holds, set once the stage or a skill
        /// scene has created it.
        /// </summary>
        public static Character Player { get { return UnitControlManager.Instance.MainCharacter; } }
    }
}
