/*
 * Builds the MainMenu scene for lobby tests without a scene file. Lobby loads the data and
 * account, runs the caller's setup, then builds the managers and MainMenuScene with Build, which
 * fills each public reference field with a new child object or an already built component;
 * SceneParts lays out what that filler cannot guess, and RegisterPopups adds each popup prefab to
 * PopupManager.prefabList. Registry, shared by every build, maps a project type to its last built
 * component and is cleared before MainMenuScene and before each popup, so those get parts of their
 * own.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// Base of the lobby tests: builds the MainMenu scene's objects and its popup prefabs as the
    /// scene file would hold them, with the data assets from Resources.
    public abstract class LobbyTest : EngineTest
    {
        /// <summary>
        /// Set by Lobby; they stay null until a test calls it.
        /// </summary>
        protected DataManager data;
        protected PopupManager popups;
        protected MainMenuScene lobby;

        /// <summary>
        /// Reads through data, so it works only after Lobby has loaded it.
        /// </summary>
        protected AccountData.AccountDataInfo Account { get { return data.GetAccountData; } }

        /// The scene's objects; setup changes the saved account before the scene starts.
        protected void Lobby(Action<AccountData.AccountDataInfo> setup = null)
        {
            data = Data();
            // Set before setup runs, so a test's setup can still change it.
            Account.tutorialComplete.Value = 10;
            if (setup != null) setup(Account);

            // Made, not built: this object gets no Animator and no filled fields.
            Make<GallenexMgr>("GallenexMgr");
            Build<CameraManager>("CameraManager");
            // The BlockBox child is made in the before hook, so it exists before PopupManager's
            // fields are filled and the object wakes.
            popups = Build<PopupManager>("PopupManager", null, go => new GameObject("BlockBox").transform.parent = go.transform);
            Build<SoundManager>("SoundManager");
            Build<StepManager>("StepManager");
            // With the registry emptied, each project component that MainMenuScene's fields point
            // at is built anew beneath it instead of reusing the managers built above.
            Registry.Clear();
            lobby = Build<MainMenuScene>("MainMenu");
            // SceneParts needs the lobby's filled parts and RegisterPopups the popup manager, so
            // both come after the builds.
            SceneParts();
            RegisterPopups();
            // The toggle button goes on in the before hook, ahead of StepControl, and the finished
            // object is registered as the SelectStep prefab.
            Host.RegisterPrefab("Prefabs/MainMenu/SelectStep", Build<StepControl>("SelectStep", null, go => go.AddComponent<tk2dUIToggleButton>()).gameObject);
            Host.Step(40);
        }

        /// What the scene file lays out under the lobby's parts: a card per pilot, slot pilots,
        /// the page dots and the stage map's step places.
        void SceneParts()
        {
            // One card per st_character row, each with Pilot, Head, Body, Hip and Key/Text
            // children carrying their sprites and text.
            int pilots = data.dataTable.st_character.Count;
            for (int i = 0; i < pilots; i++)
            {
                Transform card = Build<PilotInfoData>("Pilot" + i, lobby.pilotManager.transform).transform;
                Transform body = Child(card, "Pilot").transform;
                Child(body, "Head").AddComponent<tk2dSpriteAnimator>().gameObject.AddComponent<tk2dSprite>();
                Child(body, "Body").AddComponent<tk2dSprite>();
                Child(body, "Hip").AddComponent<tk2dSprite>();
                Child(Child(card, "Key").transform, "Text").AddComponent<tk2dTextMesh>();
            }
            CharacterSlotState slots = lobby.lowerViewManager.charSlotState;
            // Each slot's Pilots object gets as many children as there are pilots.
            foreach (GameObject slot in new[] { slots.mainSlot, slots.subSlot })
                Objects(Child(slot.transform, "Pilots").transform, pilots);
            lobby.slideMove.pilotLength = 600;
            lobby.slideMove.pilotSpeed = 5;
            UnitIndigator dots = lobby.indigator;
            // Three page dots; the dot button is then moved under the toggle group.
            dots.indigatorList = new System.Collections.Generic.List<Transform>(Array.ConvertAll(Objects(dots.transform, 3), g => g.transform));
            dots.button.transform.parent = dots.toggleGroup.transform;
            tk2dUIToggleButton dot = dots.button.AddComponent<tk2dUIToggleButton>();
            dot.onStateGO = Child(dots.button.transform, "On");
            dot.offStateGO = Child(dots.button.transform, "Off");
            // One step place per st_stage_info row, stacked 100 apart: row 3 sits at (0, 300, 0).
            for (int i = 0; i < data.dataTable.st_stage_info.Count; i++)
                lobby.stageStepManager.stageStep.parent.transStepsList.Add(new StageStepTransform.TransSteps { index = i, position = new Vector3(0, 100 * i, 0), scale = Vector3.one });
            lobby.unitControlManager.gameCamera = Child(lobby.transform, "GameCamera").AddComponent<tk2dCamera>();
            // These objects are renamed to the names the scene file uses.
            lobby.upperViewManager.property.gameObject.name = "GamePropertyStoreUI";
            lobby.lobbySound.gameObject.name = "GameSound";
            lobby.upperViewManager.property.myJewel.gameObject.name = "MyJewelText";
        }

        // ----- the popups the lobby opens, as prefabs -----

        void RegisterPopups()
        {
            // Three buttons and three text groups of four lines each.
            Popup<DefaultPopup>("Default", p =>
            {
                p.btnObj = new[] { Child(p.transform, "Btn0"), Child(p.transform, "Btn1"), Child(p.transform, "Btn2") };
                for (int i = 0; i < 3; i++)
                    p.textList.Add(new DefaultPopup.PopupText { textArray = Texts(p.transform, 4) });
            });
            Popup<PuchasePopup>("Purchase");
            Popup<PuchaseByCashPopup>("PuchaseByCash");
            Popup<PropertyStorePopup>("PropertyShop", p =>
            {
                // Each Texts call makes a separate text object, so name, jewel and cash are three
                // distinct texts.
                p.jewelList.Add(new PropertyStorePopup.PropertyState { name = Texts(p.transform, 1)[0], jewel = Texts(p.transform, 1)[0], cash = Texts(p.transform, 1)[0] });
                p.jewelToggle.AddNewToggleButtons(new[] { Child(p.jewelToggle.transform, "Jewel100").AddComponent<tk2dUIToggleButton>() });
            });
            Popup<PackageStorePopup>("PackageStore", p =>
            {
                // An empty item list, a content container and two clone templates, large and
                // small.
                p.groupPackage.itemList = new System.Collections.Generic.List<PackageItemBox>();
                p.groupPackage.list.contentContainer = Child(p.groupPackage.list.transform, "Content");
                p.cloneLItem = Build<PackageItemBox>("ItemL", p.transform).gameObject;
                p.cloneSItem = Build<PackageItemBox>("ItemS", p.transform).gameObject;
            });
            Popup<ItemControl>("ItemShop", p =>
            {
                // Three each of skill objects, toggles, cursors, prices and counts, plus two
                // material items filled the same way as a popup.
                p.skill = Objects(p.transform, 3);
                p.toggleGroup.AddNewToggleButtons(Array.ConvertAll(Objects(p.toggleGroup.transform, 3), g => g.AddComponent<tk2dUIToggleButton>()));
                p.cursor = Objects(p.transform, 3);
                for (int i = 0; i < 3; i++)
                {
                    p.itemPriceText.Add(Texts(p.transform, 1)[0]);
                    p.itemCountText.Add(Texts(p.transform, 1)[0]);
                    p.priceObject.Add(Child(p.transform, "Price"));
                    p.countObject.Add(Child(p.transform, "Count"));
                }
                for (int i = 0; i < 2; i++)
                    p.materialItemList.Add(Fill(new ItemControl.MaterialItem(), p.transform));
            });
            Popup<StageInfoPopup>("StageInfoPopup");
            Popup<BossRaidPopup>("BossRaidPopup", p =>
            {
                for (int i = 0; i < 4; i++) p.numSpriteList.Add(Child(p.transform, "Digit" + i).AddComponent<tk2dSprite>());
            });
            Popup<BossRaidRewardPopup>("BossRaidRewardPopup");
            // The pilot array was filled by the earlier Fill (three objects if it was empty), and
            // each card gets a sprite here.
            Popup<StoreCoverPopup>("StoreCover", p => Array.ForEach(p.stateMgr.pilot, card => card.AddComponent<tk2dSprite>()));
            Popup<CharacterInfoPopup>("CharacterInfo", p =>
            {
                // A sprite collection holding one name per st_package row's NameKey, for the
                // package banner.
                var banners = Child(p.transform, "Banners").AddComponent<tk2dSpriteCollectionData>();
                data.dataTable.st_package.ForEach(row => banners.spriteNames.Add(row.NameKey));
                p.infoManager.packageGoods.imgSprite.Collection = banners;
            });
            Popup<UpgradePopup>("Upgrade", p =>
            {
                p.upgradeMgr.materialMgr.accountMaterialList = new AccountMaterial[4];
                for (int i = 0; i < 4; i++)
                {
                    // Four materials, each with an icon and two texts made before its component
                    // wakes; then three upgrade slots and four material transforms.
                    AccountMaterial m = Build<AccountMaterial>("Material" + i, p.transform, go => { Child(go.transform, "Icon"); Texts(go.transform, 2); });
                    p.upgradeMgr.materialMgr.accountMaterialList[i] = m;
                }
                UpgradeSlotMgr slots = p.upgradeMgr.slotMgr;
                slots.upgradeSlot = new[] { Build<UpgradeSlot>("Fuel", slots.transform), Build<UpgradeSlot>("Power", slots.transform), Build<UpgradeSlot>("Property", slots.transform) };
                slots.transMaterial1 = new[] { Child(slots.transform, "M1").transform, Child(slots.transform, "M2").transform, Child(slots.transform, "M3").transform, Child(slots.transform, "M4").transform };
            });
        }

        void Popup<T>(string key, Action<T> configure = null) where T : BasePopup
        {
            // Cleared so the project components this popup references are built under it, not
            // shared with the lobby or an earlier popup.
            Registry.Clear();
            GameObject prefab = Host.NewPrefab("Popups/" + key);
            T popup = prefab.AddComponent<T>();
            // Filled directly rather than through Build, so the popup itself does not enter the
            // registry; configure runs after Fill, so it can add to or replace what Fill made.
            Fill(popup, prefab.transform);
            if (configure != null) configure(popup);
            popups.prefabList.Add(new PopupManager.KeyPair { key = key, prefab = prefab });
        }

        /// The scene's state manager and the pilot, weapon and parts prefabs the lobby's previews load.
        protected static void UnitPrefabs()
        {
            // A StateManager root with a CharacterMove state group child, set up before the
            // StateManager component is added.
            StageFixtures.Root("StateManager", r => { StageFixtures.Add<FSM.StateGroup>(StageFixtures.Child("CharacterMove", r)); r.gameObject.AddComponent<FSM.StateManager>(); });
            StageFixtures.UnitPrefabs();
            StageFixtures.PilotPrefab("Pilot3");
            foreach (string name in new[] { "Parts1", "Parts2" })
            {
                GameObject p = Host.NewPrefab("Prefabs/WeaponParts/" + name);
                StageFixtures.Add<WeaponParts>(p, w =>
                {
                    w.aiName = "";
                    w.weaponSlot = new[] { StageFixtures.Child("Slot", p.transform).transform };
                    w.leftAnimController = StageFixtures.Child("Left", p.transform).AddComponent<Animator>();
                    w.rightAnimController = StageFixtures.Child("Right", p.transform).AddComponent<Animator>();
                });
            }
        }

        // ----- handlers, as a tk2d button calls them -----

        /// A tap on a tk2d button whose message goes to the target's object.
        protected static void Click(Component target, string method)
        {
            // A fresh button per tap, whose click sends the named message to the target's object.
            tk2dUIItem button = new GameObject("Button").AddComponent<tk2dUIItem>();
            button.sendMessageTarget = target.gameObject;
            button.SendMessageOnClickMethodName = method;
            button.SimulateClick();
        }

        /// The account as saved in PlayerPrefs.
        protected static AccountData.AccountDataInfo Saved()
        {
            // Parses the JSON stored under the AccountData key with LitJson.
            return LitJson.JsonMapper.ToObject<AccountData.AccountDataInfo>(PlayerPrefs.GetString("AccountData"));
        }

        /// The stage map as its button and its animation's events open it.
        protected void OpenStageMap()
        {
            // The button starts the animation; its two events are then sent by hand in order, and
            // two steps let the map open.
            Click(lobby.upperViewManager, "OnAnimStart");
            lobby.upperViewManager.SendMessage("OnSpriteShowControl");
            lobby.upperViewManager.SendMessage("OnBack");
            Host.Step(2);
        }

        /// A finger drawn right to left over the store cover's swipe area.
        protected static void Swipe(StoreCoverInput area)
        {
            // Press at x 300 then OnSlideDown, press at x 100 then OnSlideUp, with a step after
            // each press: the finger travels 200 to the left.
            foreach (var (x, message) in new[] { (300f, "OnSlideDown"), (100f, "OnSlideUp") })
            {
                Host.ClickMouse(new Vector3(x, 100, 0));
                Host.Step(1);
                Click(area, message);
            }
        }

        protected T Open<T>(string key) where T : Component
        {
            GameObject go = popups.FindSavePrefab(key);
            // Null when FindSavePrefab finds nothing or the popup is inactive, so a test can
            // assert that a popup is closed.
            return go != null && go.activeSelf ? go.GetComponent<T>() : null;
        }

        // ----- building objects as a scene file holds them -----

        static readonly System.Collections.Generic.Dictionary<Type, Component> Registry = new System.Collections.Generic.Dictionary<Type, Component>();
        /// <summary>
        /// The engine's own assembly, which tells engine types (added to a child as they are) from
        /// project types (built and filled).
        /// </summary>
        static readonly Assembly Engine = typeof(GameObject).Assembly;
        /// <summary>
        /// Types built without Fill: their fields keep whatever the component itself sets.
        /// </summary>
        static readonly Type[] Plain = { typeof(UnitManager), typeof(UnitControlManager), typeof(GameSceneManager), typeof(Character), typeof(WeaponParts) };

        /// An object with the component, every reference its inspector holds filled with an object
        /// of its own (the project's components built the same way, one per type in the scene),
        /// woken once it is complete.
        protected static T Build<T>(string name, Transform parent = null, Action<GameObject> before = null) where T : Component
        {
            return (T)Build(typeof(T), name, parent, before);
        }

        /// <summary>
        /// The object stays inactive until its component is filled, so start code runs once on a
        /// complete object; before runs ahead of AddComponent.
        /// </summary>
        static Component Build(Type type, string name, Transform parent, Action<GameObject> before)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.parent = parent;
            if (before != null) before(go);
            // Every built object carries an Animator, as every Child does, so Animator references
            // always find one; skipped when Animator is the type itself.
            if (type != typeof(Animator)) go.AddComponent<Animator>();
            Component c = go.AddComponent(type);
            // Registered before Fill, so a field that refers back to this type, directly or
            // through its parts, reuses this component instead of building without end.
            Registry[type] = c;
            if (Array.IndexOf(Plain, type) < 0) Fill(c, go.transform);
            go.SetActive(true);
            return c;
        }

        static TObj Fill<TObj>(TObj target, Transform at)
        {
            // Only public instance fields are visited; strings and value fields are left alone,
            // and a null nested inspector class is created and filled in turn, its references made
            // under the same transform.
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (IsRef(t))
                {
                    // Checks both a C# null and a Unity object that compares equal to null, such
                    // as a destroyed one.
                    if (value == null || (UnityEngine.Object)value == null) f.SetValue(target, Ref(t, f.Name, at));
                }
                else if (t.IsArray && (IsRef(t.GetElementType()) || IsPlain(t.GetElementType())))
                {
                    Type e = t.GetElementType();
                    Array array = (Array)value;
                    // A null or empty array becomes three elements; a non-empty one keeps its
                    // length and only its null slots are filled, named after the field plus the
                    // index, so a field named cursor gets cursor0 to cursor2.
                    if (array == null || array.Length == 0) array = Array.CreateInstance(e, 3);
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null) array.SetValue(IsRef(e) ? Ref(e, f.Name + i, at) : Fill(Activator.CreateInstance(e), at), i);
                    f.SetValue(target, array);
                }
                else if (value == null && IsPlain(t))
                    f.SetValue(target, Fill(Activator.CreateInstance(t), at));
            }
            return target;
        }

        /// A class the inspector shows inline: serializable, of the project's own.
        static bool IsPlain(Type t)
        {
            // Excludes strings, arrays, generic types such as lists, delegates, types without a
            // public parameterless constructor, and anything from the engine assembly.
            return t.IsClass && t.IsSerializable && !t.IsArray && !t.IsGenericType && t != typeof(string)
                && t.GetConstructor(Type.EmptyTypes) != null && t.Assembly != Engine && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsRef(Type t)
        {
            return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
        }

        static object Ref(Type t, string name, Transform at)
        {
            // GameObject and Transform get a new child; Animator reuses the child's own; other
            // engine components are added to a new child; a project component reuses the
            // registry's live one or is built as a new child object.
            if (t == typeof(GameObject)) return Child(at, name);
            if (t == typeof(Transform)) return Child(at, name).transform;
            if (t == typeof(Animator)) return Child(at, name).GetComponent<Animator>();
            if (t.Assembly == Engine) return Child(at, name).AddComponent(t);
            Component made;
            if (Registry.TryGetValue(t, out made) && made != null) return made;
            return Build(t, name, at, null);
        }

        protected static GameObject Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            // Each child gets an Animator, which Ref relies on for Animator fields.
            go.AddComponent<Animator>();
            return go;
        }

        static GameObject[] Objects(Transform parent, int n)
        {
            var list = new GameObject[n];
            for (int i = 0; i < n; i++) list[i] = Child(parent, "Object" + i);
            return list;
        }

        static tk2dTextMesh[] Texts(Transform parent, int n)
        {
            var list = new tk2dTextMesh[n];
            for (int i = 0; i < n; i++) list[i] = Child(parent, "Text" + i).AddComponent<tk2dTextMesh>();
            return list;
        }
    }
}
