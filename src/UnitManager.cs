/*
 * Creates and recycles the game's units: characters, weapon parts, enemies, big enemies, bosses,
 * projectiles, items, upgrade parts and weapons. Each one is instantiated from a prefab under
 * Resources and set up with its data table row. Enemies, big enemies, projectiles and items go
 * into per-key queues when removed, and the Create methods take from those queues before making a
 * new instance, while bosses are held one per table index. Prefab assets for enemies, big enemies,
 * projectiles and items are cached by name, and Release empties the pools and most caches and
 * calls each pooled unit's own Release. Live lists and the current characters and boss live on
 * UnitControlManager, which most methods expect to exist, and an enemy's removal from the live
 * list is deferred through a queue that LateUpdate drains one entry per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static DataTable;

public class UnitManager : MonoBehaviour
{
    /// <summary>
    /// Folder prefixes under a Resources folder; each create method appends the table row's prefab
    /// name, so an enemy row with PrefabName "X" loads "Prefabs/Enemy/X".
    /// </summary>
    private const string CHARACTER_PREFAB_PATH = "Prefabs/Character/";
    private const string WEAPONPARTS_PREFAB_PATH = "Prefabs/WeaponParts/";
    private const string BIG_ENEMY_PREFAB_PATH = "Prefabs/BigEnemy/";
    private const string ENEMY_PREFAB_PATH = "Prefabs/Enemy/";
    private const string BOSS_PREFAB_PATH = "Prefabs/Boss/";
    private const string PROJECTILE_PREFAB_PATH = "Prefabs/Projectile/";
    private const string WEAPON_PREFAB_PATH = "Prefabs/Weapon/";
    private const string EFFECT_PREFAB_PATH = "Prefabs/Effect/";
    private const string ITEM_PREFAB_PATH = "Prefabs/Item/";
    private const string UPGRADEPARTS_PREFAB_PATH = "Prefabs/UpgradeParts/";

    private static UnitManager _instance;
    public static UnitManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Enemies waiting to leave the enemy list. LateUpdate drains it one per frame, so a removed
    /// enemy stays in the list until its turn comes, or until CreateEnemy reuses it.
    /// </summary>
    private Queue<Enemy> pendingEnemyRemovals = new Queue<Enemy>();    //오브젝트 풀에서 사용할 적 리스트
    /// <summary>
    /// Counter passed to Enemy.Create only by PreCreateEnemy and incremented after each use;
    /// enemies made by CreateEnemy take UnitControlManager.CreateEnemyIndex instead.
    /// </summary>
    private int enemyIndex;      //적 인덱스 - 고유값

    /// <summary>
    /// Idle enemies keyed by their EnemyInfo.Index; CreateEnemy dequeues from the queue for the
    /// requested row before instantiating anything.
    /// </summary>
    private Dictionary<int, Queue<Enemy>> EnemyPool = new Dictionary<int, Queue<Enemy>>();
    /// <summary>
    /// Idle big enemies keyed by EnemyInfo.Index, filled by PreCreateBigEnemy and RemoveBigEnemy
    /// and drained by CreateBigEnemy.
    /// </summary>
    private Dictionary<int, Queue<BigEnemy>> BigEnemyPool = new Dictionary<int, Queue<BigEnemy>>();
    /// <summary>
    /// Idle projectiles keyed by the string hash of their prefab name, not by a table index, so all
    /// projectiles sharing a prefab name share one queue.
    /// </summary>
    private Dictionary<int, Queue<Projectile>> ProjectilePool = new Dictionary<int, Queue<Projectile>>();
    /// <summary>
    /// Idle items keyed by ItemInfo.Index, filled by RemoveItem and drained by CreateItem.
    /// </summary>
    private Dictionary<int, Queue<Item>> ItemPool = new Dictionary<int, Queue<Item>>();

    /// <summary>
    /// Holds at most one idle boss per boss table Index; CreateBoss takes the entry out when it
    /// reuses it, and RemoveBoss puts the current boss back.
    /// </summary>
    private Dictionary<int, Boss> bossPool = new Dictionary<int, Boss>();
    public Dictionary<int, Boss> BossPool
    {
        get { return bossPool; }
    }

    //프리팹 저장소
    private Dictionary<string, GameObject> ProjectilePrefabs = new Dictionary<string, GameObject>();
    /// <summary>
    /// Prefab caches keyed by prefab name. The item, projectile and enemy caches also store a
    /// failed load as null, so later requests for that name skip Resources.Load and log the failure
    /// again; BigEnemyPrefabs is written only after a successful load.
    /// </summary>
    private Dictionary<string, GameObject> ItemPrefabs = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> BigEnemyPrefabs = new Dictionary<string, GameObject>();

    //오토 릴리즈
    private Queue<int> autoReleasePool = new Queue<int>();
    public delegate void OnUnitRemoveHandler(BaseUnit removedEnemy, bool useKillCount = true);
    /// <summary>
    /// Invoked by RemoveEnemy for units of type ENEMY, passing its useKillCount, and by
    /// RemoveBigEnemy for units of type BIG_ENEMY with the default of true.
    /// </summary>
    public OnUnitRemoveHandler onEnemyRemove;

    /// <summary>
    /// Invoked by RemoveBoss before CurrentBoss is cleared, so handlers can still read the boss
    /// being removed.
    /// </summary>
    public delegate void OnBossRemoveHandler();
    public OnBossRemoveHandler onBossRemove;
    /// <summary>
    /// True only while AutoRelease_Coroutine runs. The coroutine works through autoReleasePool,
    /// which holds prefab-name hashes that CreateProjectile registered, each at most once, when
    /// asked to auto-release.
    /// </summary>
    private bool _isAutoRelease = false;

    public bool IsAutoRelease { get { return _isAutoRelease; } set { _isAutoRelease = value; } }

    /// <summary>
    /// Scratch reference shared by CreateProjectile and AutoRelease_Coroutine; it holds whichever
    /// projectile was handled last and carries no meaning between calls.
    /// </summary>
    Projectile _projectile;
    void Awake()
    {
        // Awake publishes this component as the singleton. A second UnitManager's Awake would
        // replace the reference, and OnDestroy clears it.
        _instance = this;
    }

    /// <summary>
    /// Builds one Character for every row of the character table and registers it with
    /// UnitControlManager; rows with no data, no prefab or no Character component are skipped
    /// without logging. Each is created as MAINCHARACTER with a star value of 5 here, and
    /// CreateCharacter looks characters up through UnitControlManager.FindCharacter before
    /// instantiating its own.
    /// </summary>
    public void CreateAllCharacterList()
    {
        if( UnitControlManager.Instance == null ) return;
        for (int i = 0; i < DataManager.Instance.dataTable.st_character.Count; i++)
        {
            DataTable.ST_CHARACTER charInfo = DataManager.Instance.dataTable.st_character[i];
            if (charInfo == null) continue;

            string path = CHARACTER_PREFAB_PATH + charInfo.PrefabName;
            GameObject prefab = Resources.Load(path) as GameObject;
            if (prefab == null) continue;
            prefab = GameObject.Instantiate(prefab) as GameObject;

            Character character = prefab.GetComponent<Character>();
            if (character == null) continue;

            character.Create(charInfo, eUnitType.MAINCHARACTER, 5);
            UnitControlManager.Instance.AddToCharacterList(character);
        }
    }

    /// <summary>
    /// Instantiates one weapon part for the given table index and adds it to UnitControlManager's
    /// parts list; returns null without logging when the manager, the row, the prefab or the
    /// component is missing.
    /// </summary>
    public WeaponParts CreatePreWeaponPartsList( int index )
    {
        if( UnitControlManager.Instance == null) return null;

        ST_WEAPON_PARTS info = DataManager.Instance.GetWeaponPartsTable(index);
        if( info == null ) return null;

        string path = WEAPONPARTS_PREFAB_PATH + info.PrefabName;
        GameObject prefab = Resources.Load(path) as GameObject;
        if( prefab == null ) return null;

        prefab = GameObject.Instantiate(prefab) as GameObject;
        
        WeaponParts weaponParts = prefab.GetComponent<WeaponParts>();
		if( weaponParts == null ) return null;
		
		// The part's unitObject component, when it has one, is disabled before Create runs.
		if( weaponParts.unitObject != null ) {
			weaponParts.unitObject.enabled = false;
		}

        weaponParts.Create(info, eUnitType.WEAPONPARTS, 1);
        UnitControlManager.Instance.AddToWeaponPartsList( weaponParts );
        return weaponParts;
    }

    /// <summary>
    /// Sets up the main and sub characters from their table rows; a row that is not found is
    /// skipped, so either can be absent. MaxLife on the in-game data is called after both, whatever
    /// was created.
    /// </summary>
    public void CreateAllCharacter(int mainIndex, int subIndex, int mainStar = 1, int subStar = 1)
    {
        DataTable.ST_CHARACTER character_m = DataManager.Instance.GetCharacterUnitData(mainIndex);

        if (character_m != null)
        {
            CreateCharacter(character_m, eUnitType.MAINCHARACTER, mainStar);
        }
        DataTable.ST_CHARACTER character_s = DataManager.Instance.GetCharacterUnitData(subIndex);

        if (character_s != null)
        {
            CreateCharacter(character_s, eUnitType.SUBCHARACTER, subStar);
        }

        DataManager.Instance.GetInGameData.MaxLife();
    }
    /// <summary>
    /// Always loads and instantiates a fresh projectile without using the prefab cache or the pool,
    /// then registers it in the live projectile list.
    /// </summary>
    public Projectile ReCreateProjectile(Projectile.InitData createData)
    {
        Projectile projectile = null;

        int prefabKey = createData.prefabName.GetHashCode();


        string path = PROJECTILE_PREFAB_PATH + createData.prefabName;
        GameObject prefab = Resources.Load(path) as GameObject;

        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + path, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;



        projectile = prefab.GetComponent<Projectile>();
        // Instantiate gives the clone a name ending in "(Clone)". The rename to the plain prefab
        // name happens before the component check, so even an object without a Projectile keeps
        // the new name.
        prefab.name = createData.prefabName;

        if (projectile == null) return null;

        projectile.Create(createData, false);

        UnitControlManager.Instance.AddToProjectileList(projectile);
        return projectile;
    }

    /// <summary>
    /// Instantiates an enemy ahead of time and parks it in EnemyPool under its EnemyInfo.Index
    /// without adding it to the live enemy list, so a later CreateEnemy for that row can dequeue
    /// it.
    /// </summary>
    public Enemy PreCreateEnemy(ST_ENEMY info, eUnitType unitType, int level = 1)
    {
        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreateEnemy() info null", "Log.txt", true);
            return null;
        }
        GameObject prefab = null;
        
        //** prefab Dic EnemyPrefabs 에 캐싱한다.
        if (EnemyPrefabs == null)
            EnemyPrefabs = new Dictionary<string, GameObject>();
        
        if (EnemyPrefabs.ContainsKey(info.PrefabName))
        {
            prefab = EnemyPrefabs[info.PrefabName];
        }
        else
        {
            string path = ENEMY_PREFAB_PATH + info.PrefabName;
            prefab = Resources.Load(path) as GameObject;
            EnemyPrefabs.Add(info.PrefabName, prefab);
        }

        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + info.PrefabName, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;
        Enemy enemy = prefab.GetComponent<Enemy>();
        if (enemy == null)
            return null;

        // The enemy's index comes from enemyIndex here, not from
        // UnitControlManager.CreateEnemyIndex as in CreateEnemy.
        enemy.Create(info, unitType, enemyIndex, level);
        enemyIndex++;
        int index = enemy.EnemyInfo.Index;

        if (EnemyPool == null)
            EnemyPool = new Dictionary<int, Queue<Enemy>>();

        if (EnemyPool.ContainsKey(index) == false)
        {
            EnemyPool.Add(index, new Queue<Enemy>());
        }
        // Clearing the parent puts the pooled object at the scene root, independent of whatever it
        // was spawned under.
        enemy.transform.parent = null;
        EnemyPool[index].Enqueue(enemy);
        return enemy;
    }

    /// <summary>
    /// Pre-creates a big enemy the same way PreCreateEnemy does, but it loads the prefab directly
    /// rather than through BigEnemyPrefabs.
    /// </summary>
    public BigEnemy PreCreateBigEnemy(ST_BIG_ENEMY info, int level = 1)
    {
        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreateBigEnemy() info null", "Log.txt", true);
            return null;
        }
        string path = BIG_ENEMY_PREFAB_PATH + info.PrefabName;
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + path, "Log.txt", true);
            return null;
        }
        prefab = GameObject.Instantiate(prefab) as GameObject;
        BigEnemy enemy = prefab.GetComponent<BigEnemy>();
        if (enemy == null)
            return null;

        enemy.Create(info, level);
        int index = enemy.EnemyInfo.Index;

        if (BigEnemyPool == null)
            BigEnemyPool = new Dictionary<int, Queue<BigEnemy>>();

        if (BigEnemyPool.ContainsKey(index) == false)
        {
            BigEnemyPool.Add(index, new Queue<BigEnemy>());
        }
        enemy.transform.parent = null;
        BigEnemyPool[index].Enqueue(enemy);
        return enemy;
    }
    /// <summary>
    /// Loads one projectile prefab into the cache ahead of use; a name already cached, even as a
    /// failed null load, is left untouched.
    /// </summary>
    public void LoadProjectileResource (string prefabName)
    {
        if (ProjectilePrefabs == null)
            ProjectilePrefabs = new Dictionary<string, GameObject>();

        if (!ProjectilePrefabs.ContainsKey(prefabName))
        {
            string path = PROJECTILE_PREFAB_PATH + prefabName;
            GameObject prefab = Resources.Load(path) as GameObject;
            ProjectilePrefabs.Add(prefabName, prefab);
        }
    }

    /// <summary>
    /// Instantiates a projectile and queues it in ProjectilePool under the hash of its prefab name
    /// without adding it to the live list. Create is called with false here, as on the
    /// fresh-instance path of CreateProjectile, while the pooled path there later calls Create with
    /// the new data and default arguments.
    /// </summary>
    public Projectile PreCreateProjectile(Projectile.InitData createData)
    {
        Projectile projectile = null;

        // Example: prefab name "Bullet" pools under "Bullet".GetHashCode(). CreateProjectile and
        // RemoveProjectile compute the same key, so all of them must see the identical name
        // string.
        int prefabKey = createData.prefabName.GetHashCode();

        GameObject prefab = null;

        if (ProjectilePrefabs == null)
            ProjectilePrefabs = new Dictionary<string, GameObject>();


        if (ProjectilePrefabs.ContainsKey(createData.prefabName))
        {
            prefab = ProjectilePrefabs[createData.prefabName];
        }
        else
        {
            string path = PROJECTILE_PREFAB_PATH + createData.prefabName;
            prefab = Resources.Load(path) as GameObject;
            ProjectilePrefabs.Add(createData.prefabName, prefab);
        }

        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + createData.prefabName, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;

        projectile = prefab.GetComponent<Projectile>();

        if (projectile == null) return null;

        projectile.Create(createData, false);


        if (ProjectilePool == null)
            ProjectilePool = new Dictionary<int, Queue<Projectile>>();


        if (ProjectilePool.ContainsKey(prefabKey) == false)
        {

            ProjectilePool.Add(prefabKey, new Queue<Projectile>());
        }

        ProjectilePool[prefabKey].Enqueue(projectile);

        return projectile;
    }

    /// <summary>
    /// Instantiates a boss ahead of time at level 1 and stores it as the idle boss for its table
    /// Index. If that Index already has one, the new instance is still returned but is not stored.
    /// </summary>
    public Boss PreCreateBoss(ST_BOSS info)
    {
        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreateBoss() info null", "Log.txt", true);
            return null;
        }

        string path = BOSS_PREFAB_PATH + info.PrefabName;
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + path, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;
        Boss boss = prefab.GetComponent<Boss>();
        if (boss == null) return null;


        boss.Create(info, 1);

        if (bossPool == null)
            bossPool = new Dictionary<int, Boss>();

        if (bossPool.ContainsKey(info.Index) == false)
        {
            bossPool.Add(info.Index, boss);

        }

        return boss;
    }
    /// <summary>
    /// Reuses the character UnitControlManager already holds for this Index, or else instantiates
    /// one. Either way it is re-created with the given type, star and level and placed at its main
    /// or sub position.
    /// </summary>
    private Character CreateCharacter(DataTable.ST_CHARACTER info, eUnitType eType, int star, int level = 1)
    {
        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreatePlayer() info null", "Log.txt", true);
            return null;
        }

        Character character = null;

        if (UnitControlManager.Instance != null)
        {
            character = UnitControlManager.Instance.FindCharacter(info.Index);
        }

        //인게임 전 정보입력 등 리스트에 캐릭터가 없을 경우
        if (character == null)
        {
            string path = CHARACTER_PREFAB_PATH + info.PrefabName;
            GameObject prefab = Resources.Load(path) as GameObject;
            if (prefab == null)
            {
                LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + path, "Log.txt", true);
                return null;
            }

            prefab = GameObject.Instantiate(prefab) as GameObject;
            // Only a freshly instantiated sub character is shrunk, so a scale of (1, 1, 1) becomes
            // (0.6, 0.6, 0.6); a reused instance keeps its scale.
            if (eType == eUnitType.SUBCHARACTER)
            {
                Vector3 v = prefab.transform.localScale;
                v = v * 0.6f;
                prefab.transform.localScale = v;
            }

            character = prefab.GetComponent<Character>();
        }

        if (character == null) return null;

        character.Create(info, eType, star, level);
                
        // Both branches below use UnitControlManager.Instance directly, so they require the
        // manager to exist.
        if (eType == eUnitType.MAINCHARACTER)
        {
            // 캐릭터 세팅
            UnitControlManager.Instance.MainCharacter = character;

            // 캐릭터 초기 위치 셋팅
            character.transform.position = character.mainPosition;

            // 프로펠러  초기 위치 셋팅
			if( UnitControlManager.Instance.AddWeapon != null ) {
            	// The AddWeapon object, when present, starts at the main character's position.
            	UnitControlManager.Instance.AddWeapon.transform.position = character.transform.position;
			}
        }
        else if (eType == eUnitType.SUBCHARACTER)
        {
            UnitControlManager.Instance.SubCharacter = character;

            character.transform.position = character.subPosition;
        }

        return character;
    }
    /// <summary>
    /// Instantiates a weapon part with the given type and level. Unlike CreatePreWeaponPartsList,
    /// it registers nothing and leaves unitObject as the prefab has it.
    /// </summary>
    public WeaponParts CreateCharacterParts(DataTable.ST_WEAPON_PARTS info, eUnitType eType, int level = 1)
    {
        if (UnitControlManager.Instance == null) return null;

        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreateCharacterParts() info null", "Log.txt", true);
            return null;
        }

        string path = WEAPONPARTS_PREFAB_PATH + info.PrefabName;
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + path, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;
        WeaponParts parts = prefab.GetComponent<WeaponParts>();
        if (parts == null) return null;


        parts.Create(info, eType, level);

        return parts;
    }

    /// <summary>
    /// Returns an enemy for the row, preferring the oldest idle instance in EnemyPool for
    /// info.Index. Both paths give it the next UnitControlManager.CreateEnemyIndex, and only units
    /// of type ENEMY are added to the live list and counted in createEnemyCount.
    /// </summary>
    public Enemy CreateEnemy(ST_ENEMY info, eUnitType unitType, int level = 1)
    {
        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreateEnemy() info null", "Log.txt", true);
            return null;
        }
        Enemy enemy = null;
        if (EnemyPool != null && EnemyPool.ContainsKey(info.Index) && EnemyPool[info.Index].Count > 0)
        {
            enemy = EnemyPool[info.Index].Dequeue();
            if (enemy != null)
            {
                // The dequeued enemy may still be waiting in pendingEnemyRemovals and so still be
                // in EnemyList. Cancelling takes it out of both before AddToEnemyList, so
                // LateUpdate cannot later drop the revived enemy from the list.
                CancelPendingRemoval(enemy);
                enemy.EnemyInfo = info;
                enemy.unitType = unitType;
                // Incremented before assignment, so when the counter stands at 0 the enemy gets
                // index 1.
                UnitControlManager.Instance.CreateEnemyIndex++;
                enemy.Myindex = UnitControlManager.Instance.CreateEnemyIndex;

                enemy.ReUse(level);

                if (unitType == eUnitType.ENEMY )
                { 
                    UnitControlManager.Instance.AddToEnemyList(enemy);
                    DataManager.Instance.GetInGameData.createEnemyCount++;
                } 

				return enemy;
            }
        }

        // On a pool miss, this falls back to the cached prefab or loads it fresh.
        GameObject prefab = null;
        if (EnemyPrefabs == null)
            EnemyPrefabs = new Dictionary<string, GameObject>();

        if (EnemyPrefabs.ContainsKey(info.PrefabName))
        {
            prefab = EnemyPrefabs[info.PrefabName];
        }
        else
        {
            string path = ENEMY_PREFAB_PATH + info.PrefabName;
            prefab = Resources.Load(path) as GameObject;
            EnemyPrefabs.Add(info.PrefabName, prefab);
        }

        if (prefab == null)
        { 
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + info.PrefabName, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;

        enemy = prefab.GetComponent<Enemy>();
        if (enemy == null)
            return null;

        UnitControlManager.Instance.CreateEnemyIndex++;
        enemy.Create(info, unitType, UnitControlManager.Instance.CreateEnemyIndex, level);

        if (unitType == eUnitType.ENEMY)
        {
            UnitControlManager.Instance.AddToEnemyList(enemy);
            DataManager.Instance.GetInGameData.createEnemyCount++;
        }

        return enemy;
    }

    /// <summary>
    /// Returns a big enemy, preferring an idle one pooled under info.Index. Either way it is typed
    /// BIG_ENEMY, added to the big enemy list and counted in createEnemyCount.
    /// </summary>
    public BigEnemy CreateBigEnemy(ST_BIG_ENEMY info, int level = 1)
    {
        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreateBigEnemy() info null", "Log.txt", true);
            return null;
        }
        BigEnemy enemy = null;
        if (BigEnemyPool != null && BigEnemyPool.ContainsKey(info.Index) && BigEnemyPool[info.Index].Count > 0)
        {
            enemy = BigEnemyPool[info.Index].Dequeue();
            if( enemy != null ) {
                enemy.EnemyInfo = info;
                enemy.unitType = eUnitType.BIG_ENEMY;

                enemy.ReUse(level);
				
				UnitControlManager.Instance.AddToBigEnemyList(enemy);
                DataManager.Instance.GetInGameData.createEnemyCount++;
                return enemy;
            }
        }

        GameObject prefab;
        // Release leaves this cache in place, so the field keeps the dictionary from its
        // initializer and needs no null check here.
        if (BigEnemyPrefabs.ContainsKey(info.PrefabName))
        {
            prefab = BigEnemyPrefabs[info.PrefabName];
        }
        else
        {
            string path = BIG_ENEMY_PREFAB_PATH + info.PrefabName;
            prefab = Resources.Load(path) as GameObject;
            if (prefab == null)
            {
                LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + path, "Log.txt", true);
                return null;
            }
            BigEnemyPrefabs[info.PrefabName] = prefab;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;
        enemy = prefab.GetComponent<BigEnemy>();
        if (enemy == null)
            return null;

        enemy.Create(info, level);


        UnitControlManager.Instance.AddToBigEnemyList(enemy);
        DataManager.Instance.GetInGameData.createEnemyCount++;

        return enemy;
    }

    /// <summary>
    /// Returns the boss for the row and makes it UnitControlManager.CurrentBoss. A pooled boss is
    /// reused and taken out of bossPool, so a second call for the same Index before RemoveBoss
    /// instantiates a new one.
    /// </summary>
    public Boss CreateBoss(DataTable.ST_BOSS info, int level)
    {
        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreateBoss() info null", "Log.txt", true);
            return null;
        }

        if (bossPool != null && bossPool.ContainsKey(info.Index) && bossPool[info.Index] != null)
        {
            bossPool[info.Index].BossInfo = info;
            bossPool[info.Index].unitType = eUnitType.BOSS;
            bossPool[info.Index].Reuse(level);

            UnitControlManager.Instance.CurrentBoss = bossPool[info.Index];
            bossPool.Remove(info.Index);

            return UnitControlManager.Instance.CurrentBoss;
        }

        string path = BOSS_PREFAB_PATH + info.PrefabName;
        GameObject prefab = Resources.Load(path) as GameObject;

        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + path, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;
        Boss boss = prefab.GetComponent<Boss>();
        if (boss == null) return null;


        boss.Create(info, level);

        UnitControlManager.Instance.CurrentBoss = boss;

        return boss;
    }

    /// <summary>
    /// 발사체 생성
    /// </summary>
    public Projectile CreateProjectile ( Projectile.InitData createData, bool addToList = true, bool autoRelease = false)
    {
        _projectile = null;
        
        int prefabKey = createData.prefabName.GetHashCode();

        // On the pooled path, the oldest idle projectile for this prefab name is re-created and
        // always added to the live list; addToList and autoRelease apply only to a freshly
        // instantiated projectile.
        if (ProjectilePool != null && ProjectilePool.ContainsKey(prefabKey) && ProjectilePool[prefabKey].Count > 0)
        {
            _projectile = ProjectilePool[prefabKey].Dequeue();
            // A null entry ends the call with null rather than falling back to instantiation.
            if( _projectile == null ) return null;
            _projectile.Create(createData);
            UnitControlManager.Instance.AddToProjectileList(_projectile);
            return _projectile;
        }

        GameObject prefab = null;

        if (ProjectilePrefabs == null)
            ProjectilePrefabs = new Dictionary<string, GameObject>();


        if (ProjectilePrefabs.ContainsKey(createData.prefabName))
        {
            prefab = ProjectilePrefabs[createData.prefabName];
        }
        else
        {
            string path = PROJECTILE_PREFAB_PATH + createData.prefabName;
            prefab = Resources.Load(path) as GameObject;
            ProjectilePrefabs.Add(createData.prefabName, prefab);
        }

        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + createData.prefabName, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;

        _projectile = prefab.GetComponent<Projectile>();
        if (_projectile == null) return null;

        _projectile.Create(createData, false);

        if( addToList ) {
            UnitControlManager.Instance.AddToProjectileList(_projectile);
        }

        // Registers the prefab hash for AutoRelease at most once, because autoReleasePool.Contains
        // keeps duplicates out; two auto-release requests for "Bullet" enqueue a single key.
        if (autoRelease && !autoReleasePool.Contains(prefabKey))
        {
            autoReleasePool.Enqueue(prefabKey);
        }

        return _projectile;
    }
    /// <summary>
    /// Enemy prefab cache used by PreCreateEnemy and CreateEnemy; Release sets it to null, and the
    /// next lookup recreates it.
    /// </summary>
    Dictionary<string, GameObject> EnemyPrefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Loads one item prefab into the cache ahead of use; a name already present, including a
    /// failed null load, is skipped.
    /// </summary>
    public void LoadItemResource ( string prefabName )
    {
        if (ItemPrefabs == null)
            ItemPrefabs = new Dictionary<string, GameObject>();

        if (ItemPrefabs.ContainsKey(prefabName))
            return;

        string path = ITEM_PREFAB_PATH + prefabName;
        GameObject prefab = Resources.Load(path) as GameObject;
        ItemPrefabs.Add(prefabName, prefab);
        
    }

    /// <summary>
    /// Returns an item for the row. An idle one pooled under info.Index is reused by swapping its
    /// ItemInfo and re-listing it; only a new instance goes through Item.Create, at Vector3.zero.
    /// </summary>
    public Item CreateItem(DataTable.ST_ITEM info)
    {
        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreateItem() info null", "Log.txt", true);
            return null;
        }

        Item item = null;

        int key = info.Index;


        if (ItemPool != null && ItemPool.ContainsKey(key) && ItemPool[key].Count > 0)
        {
            item = ItemPool[key].Dequeue();
            if( item != null ) {
                item.ItemInfo = info;
                UnitControlManager.Instance.AddToItemList(item);
                return item;
            }
        }

        GameObject prefab = null;

        if (ItemPrefabs == null)
            ItemPrefabs = new Dictionary<string, GameObject>();

        if (ItemPrefabs.ContainsKey(info.PrefabName))
        {
            prefab = ItemPrefabs[info.PrefabName];
        }
        else
        {
            string path = ITEM_PREFAB_PATH + info.PrefabName;
            prefab = Resources.Load(path) as GameObject;
            ItemPrefabs.Add(info.PrefabName, prefab);
        }

        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + info.PrefabName, "Log.txt", true);
            return null;
        }


        prefab = GameObject.Instantiate(prefab) as GameObject;

        item = prefab.GetComponent<Item>();
        if (item == null) return null;


        item.Create(info, 0.01f, Vector3.zero);
        UnitControlManager.Instance.AddToItemList(item);

        return item;
    }


    /// <summary>
    /// Loads and instantiates an upgrade part and calls Create with the level; the result of
    /// GetComponent is used directly, so the prefab must carry a UnitUpgradeParts component.
    /// </summary>
    public UnitUpgradeParts CreateUpgradeParts(string prefabName, int lev)
    {
        string path = UPGRADEPARTS_PREFAB_PATH + prefabName;
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + path, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;
        UnitUpgradeParts Uparts = prefab.GetComponent<UnitUpgradeParts>();
        Uparts.Create(lev);

        return Uparts;
    }

    /// <summary>
    /// Instantiates a weapon and calls CreateWeapon on it. If the prefab has no Weapon component,
    /// the instance stays in the scene and null is returned.
    /// </summary>
    public Weapon CreateWeapon(Weapon.WeaponData info)
    {
        if (info == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "CreateWeapon() info null", "Log.txt", true);
            return null;
        }
        string path = WEAPON_PREFAB_PATH + info.prefabName;
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            LogManager.Instance.Log(LogManager.eLogType.ERROR, "Load Faild : " + path, "Log.txt", true);
            return null;
        }

        prefab = GameObject.Instantiate(prefab) as GameObject;
        Weapon weapon = prefab.GetComponent<Weapon>();

        if (weapon != null)
        {
            weapon.CreateWeapon(info);
        }

        return weapon;
    }

    /// <summary>
    /// 유닛 삭제 ( 리스트에서 삭제 + 오브젝트 삭제 )
    /// </summary>
    public void Remove(eUnitType unitType, BaseUnit unit = null, bool useKillCount = true)
    {
        // Every unit passed in is detached from its parent before being pooled or destroyed.
        if (unit != null)
            unit.transform.parent = null;
        switch (unitType)
        {
            // Either character type destroys both the main and the sub character.
            case eUnitType.MAINCHARACTER:
            case eUnitType.SUBCHARACTER:
                DestroyAllCharacter();
                break;
            case eUnitType.ENEMY:
            case eUnitType.ENEMY_PART:
            case eUnitType.ENEMY_SUMMON:
                if (unit != null) RemoveEnemy(unit as Enemy, useKillCount);
                break;
            case eUnitType.BIG_ENEMY:
                if (unit != null) RemoveBigEnemy(unit as BigEnemy);
                break;
            // The boss case ignores unit and acts on UnitControlManager.CurrentBoss.
            case eUnitType.BOSS:
                RemoveBoss();
                break;
            // With no unit given, every listed projectile except skill effects is force-killed and
            // the list is cleared.
            case eUnitType.PROJECTILE:
                if (unit != null)
                    RemoveProjectile(unit as Projectile);
                else
                    RemoveAllProjectile();
                break;
            // RemoveItem returns at once for a null item, including a unit that is not an Item.
            case eUnitType.ITEM:
                RemoveItem(unit as Item);
                break;
        }
    }
    /// <summary>
    /// 
    /// 
    /// 프리팹 여부..  
    /// 피격 프리팹 
    /// 
    /// </summary>
    public Projectile IsInProjectilePool ( int key )
    {
        // A hit removes the projectile from its queue and hands it to the caller. The key is the
        // prefab-name hash used by ProjectilePool.
        if (ProjectilePool == null) return null;
        if (ProjectilePool.ContainsKey(key))
        {
            if (ProjectilePool[key].Count > 0)
            {
                return ProjectilePool[key].Dequeue();
            }
            return null;
        }

        return null;
    }

    void DestroyMainCharacter()
    {
        // Destroy takes effect at the end of the frame, so the object still exists until then,
        // although the reference is cleared at once.
        if (UnitControlManager.Instance.MainCharacter == null) return;
        GameObject.Destroy(UnitControlManager.Instance.MainCharacter.gameObject);
        UnitControlManager.Instance.MainCharacter = null;
    }

    void DestroySubCharacter()
    {
        if (UnitControlManager.Instance.SubCharacter == null) return;
        GameObject.Destroy(UnitControlManager.Instance.SubCharacter.gameObject);
        UnitControlManager.Instance.SubCharacter = null;
    }

    void DestroyAllCharacter()
    {
        DestroyMainCharacter();
        DestroySubCharacter();
    }

    /// <summary>
    /// Pools an enemy that is still in EnemyList and not already pending. The enemy goes into
    /// EnemyPool at once, so CreateEnemy can reuse it in the same frame, while its removal from
    /// EnemyList waits for LateUpdate.
    /// </summary>
    void RemoveEnemy(Enemy enemy, bool useKillCount = true)
    {
        if (enemy == null || UnitControlManager.Instance.EnemyList == null) return;

        if (!UnitControlManager.Instance.EnemyList.Contains(enemy)) return;
        //List에 넣어서 일정 주기로 파괴함

        if (pendingEnemyRemovals.Contains(enemy)) return;

        // The pending check stops a second removal in the same window from putting the enemy into
        // EnemyPool twice; once LateUpdate has dropped it from EnemyList, the Contains check
        // rejects it instead.
        int index = enemy.EnemyInfo.Index;

        if (EnemyPool == null)
            EnemyPool = new Dictionary<int, Queue<Enemy>>();


        if (EnemyPool.ContainsKey(index) == false)
        {
            EnemyPool.Add(index, new Queue<Enemy>());
        }
        enemy.transform.parent = null;
        EnemyPool[index].Enqueue(enemy);

        // Only ENEMY units are queued for list removal and reported to onEnemyRemove; other enemy
        // types are pooled but stay in EnemyList.
        if (enemy.unitType == eUnitType.ENEMY)
        {
            pendingEnemyRemovals.Enqueue(enemy);    //삭제할 오브젝트 목록 등록
            if (onEnemyRemove != null)
                onEnemyRemove(enemy, useKillCount);
        }

    }

    /// <summary>
    /// Drops one enemy from pendingEnemyRemovals while keeping the others in order, then removes it
    /// from EnemyList. Example: with pending [A, B, C] and enemy B, three rotations re-enqueue A,
    /// drop B and re-enqueue C, leaving [A, C].
    /// </summary>
    private void CancelPendingRemoval(Enemy enemy)
    {
        if (!pendingEnemyRemovals.Contains(enemy)) return;
        // Count is captured first because the loop re-enqueues into the same queue; looping on the
        // live Count would keep cycling over re-added entries.
        int count = pendingEnemyRemovals.Count;
        for (int i = 0; i < count; i++)
        {
            Enemy queued = pendingEnemyRemovals.Dequeue();
            if (queued != enemy) pendingEnemyRemovals.Enqueue(queued);
        }
        if (UnitControlManager.Instance.EnemyList != null)
            UnitControlManager.Instance.EnemyList.Remove(enemy);
    }

    /// <summary>
    /// Big enemies leave BigEnemyList immediately, with no deferred queue, and are pooled under
    /// EnemyInfo.Index.
    /// </summary>
    void RemoveBigEnemy(BigEnemy enemy)
    {
        if (enemy == null || UnitControlManager.Instance.BigEnemyList == null) return;
        if( !UnitControlManager.Instance.BigEnemyList.Contains(enemy) ) return;

        int index = enemy.EnemyInfo.Index;

        if (BigEnemyPool == null)
            BigEnemyPool = new Dictionary<int, Queue<BigEnemy>>();


        if (BigEnemyPool.ContainsKey(index) == false)
        {
            BigEnemyPool.Add(index, new Queue<BigEnemy>());
        }
        enemy.transform.parent = null;
        BigEnemyPool[index].Enqueue(enemy);

        // A unit whose type is not BIG_ENEMY is pooled but left in the list and not reported.
        if (enemy.unitType == eUnitType.BIG_ENEMY)
        {
            UnitControlManager.Instance.BigEnemyList.Remove(enemy);
            if (onEnemyRemove != null)
                onEnemyRemove(enemy);
        }
    }

    /// <summary>
    /// Returns the current boss to bossPool under its BossInfo.Index unless an idle boss already
    /// holds that Index, fires onBossRemove and clears CurrentBoss. The boss object itself is
    /// neither destroyed nor deactivated here.
    /// </summary>
    void RemoveBoss()
    {
        if (UnitControlManager.Instance.CurrentBoss == null) return;

        if (bossPool == null)
            bossPool = new Dictionary<int, Boss>();

        if (bossPool.ContainsKey(UnitControlManager.Instance.CurrentBoss.BossInfo.Index) == false)
        {
            bossPool.Add(UnitControlManager.Instance.CurrentBoss.BossInfo.Index, UnitControlManager.Instance.CurrentBoss.GetComponent<Boss>());
        }

        if (onBossRemove != null)
            onBossRemove();

        UnitControlManager.Instance.CurrentBoss = null;
    }

    /// <summary>
    /// Queues the projectile under its prefab-name hash for reuse; it is not taken out of
    /// ProjectileList here.
    /// </summary>
    void RemoveProjectile(Projectile projectile)
    {
        if (projectile == null )
        {
            return;
        }

        int prefabKey = projectile.PrefabName.GetHashCode();

        if (ProjectilePool == null)
            ProjectilePool = new Dictionary<int, Queue<Projectile>>();

        if (ProjectilePool.ContainsKey(prefabKey) == false)
        {
            ProjectilePool.Add(prefabKey, new Queue<Projectile>());
        }

        ProjectilePool[prefabKey].Enqueue(projectile);
    }

    /// <summary>
    /// Force-kills each active listed projectile whose create type is not one of the five
    /// skill-effect types, then clears the whole list, skill effects included. Inactive projectiles
    /// are dropped from the list without ForceDie.
    /// </summary>
    public void RemoveAllProjectile()
    {
        if (UnitControlManager.Instance.ProjectileList == null ) return;

        if (UnitControlManager.Instance.ProjectileList.Count == 0) return;
        foreach (Projectile projectile in UnitControlManager.Instance.ProjectileList)
        {
            if ( projectile == null || projectile.projectileCreateType == eProjectileCreateType.SKILLEFFECT ||
                 projectile.projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL ||
                 projectile.projectileCreateType == eProjectileCreateType.SKILLEFFECT_EFFECT ||
                 projectile.projectileCreateType == eProjectileCreateType.SKILLEFFECT_TARGET ||
                 projectile.projectileCreateType == eProjectileCreateType.SKILLEFFECT_KILL_NONETARGET) continue;

            if (projectile.gameObject.activeSelf)    //활성화 상태이면 비활성화 처리
                projectile.ForceDie();

        }

        UnitControlManager.Instance.ProjectileList.Clear();
    }

    /// <summary>
    /// Takes the item off the live list if it is listed and queues it under ItemInfo.Index; an item
    /// not in the list is still pooled.
    /// </summary>
    void RemoveItem(Item item)
    {
        if (item == null || UnitControlManager.Instance.ItemList == null) return;

        if (UnitControlManager.Instance.ItemList.Contains(item))
            UnitControlManager.Instance.ItemList.Remove(item);

        int key = item.ItemInfo.Index;
        if (ItemPool == null)
            ItemPool = new Dictionary<int, Queue<Item>>();

        if (ItemPool.ContainsKey(key) == false)
        {
            ItemPool.Add(key, new Queue<Item>());
        }

        ItemPool[key].Enqueue(item);
    }

    /// <summary>
    /// 사용하지 않는 캐싱 프리팹 자동 해제
    /// 
    /// 시간차 두고 해제해줌
    /// </summary>
    public void AutoRelease()
    {
        // The release runs as a coroutine on this component, so it stops if the component's
        // GameObject is disabled or destroyed.
        StartCoroutine(AutoRelease_Coroutine());
    }

    /// <summary>
    /// 시간차 두고 해제하기
    /// </summary>
    IEnumerator AutoRelease_Coroutine()
    {
        IsAutoRelease = true;
        if (autoReleasePool != null)
        {
            int key;
            // yieldCount is shared across all keys. Trace: destroys 1 to 3 count it down to 0, a
            // yield follows the 4th destroy, and then one follows every 3 more, so successive
            // frames destroy 4, 3, 3 and so on.
            int yieldCount = 3;

            while( autoReleasePool.Count > 0 ) {
                // Each key is dequeued for good, so a prefab's queue is emptied again only if
                // CreateProjectile registers it again; keys with no queue in ProjectilePool are
                // skipped.
                key = autoReleasePool.Dequeue();
                if( ProjectilePool.ContainsKey(key ) == false ) continue;
                
                while( ProjectilePool[key].Count > 0 ) {
                    _projectile = ProjectilePool[key].Dequeue();
                    // DestroyImmediate removes the object at once rather than at the end of the
                    // frame.
                    DestroyImmediate(_projectile.gameObject);
                    if( yieldCount < 1 ) {
                        yieldCount = 3;
                        yield return 0;
                    }
                    yieldCount--;
                }
            }            
        }
        IsAutoRelease = false;
    }

    /// <summary>
    /// 테스트 해제기능
    /// 
    /// 시간차 두고 해제해줌
    /// </summary>
    public void Release()
    {
        // Clearing autoReleasePool first drops every registered prefab hash, so AutoRelease has
        // nothing left to pick up afterwards.
        if (autoReleasePool != null)
        {
            autoReleasePool.Clear();
        }
        if (EnemyPool != null)
        {
            // Each pool is drained into a list, cleared and set to null before its units' Release
            // runs; later create or remove calls rebuild the dictionary because they test for
            // null. AddFirst makes the release order the reverse of the drain order.
            LinkedList<Enemy> releaseTargets = new LinkedList<Enemy>();
            foreach (KeyValuePair<int, Queue<Enemy>> data in EnemyPool )
            {
                while (data.Value.Count > 0)
                {
                    releaseTargets.AddFirst(data.Value.Dequeue());
                }
            }

            EnemyPool.Clear();
            EnemyPool = null;

			foreach (Enemy enemy in releaseTargets)
                enemy.Release();
        }

        if (ProjectilePool != null)
        {
            LinkedList<Projectile> releaseTargets = new LinkedList<Projectile>();
            foreach (KeyValuePair<int, Queue<Projectile>> data in ProjectilePool)
            {
                while (data.Value.Count > 0)
                {
                    releaseTargets.AddFirst(data.Value.Dequeue());
                }
            }

            ProjectilePool.Clear();
            ProjectilePool = null;


            foreach (Projectile projectile in releaseTargets)
                projectile.Release();
        }

        if (ItemPool != null)
        {
            LinkedList<Item> releaseTargets = new LinkedList<Item>();
            foreach (KeyValuePair<int, Queue<Item>> data in ItemPool)
            {
                while (data.Value.Count > 0)
                {
                    releaseTargets.AddFirst(data.Value.Dequeue());
                }
            }

            ItemPool.Clear();
            ItemPool = null;

            foreach (Item item in releaseTargets)
                item.Release();
        }

        // The projectile, item and enemy prefab caches are dropped too, while BigEnemyPrefabs and
        // BigEnemyPool are left as they are.
        if( ProjectilePrefabs != null ) {
            ProjectilePrefabs.Clear();
            ProjectilePrefabs = null;
        }
        if (ItemPrefabs != null)
        {
            ItemPrefabs.Clear();
            ItemPrefabs = null;
        }

        if (EnemyPrefabs != null)
        {
            EnemyPrefabs.Clear();
            EnemyPrefabs = null;
        }

        if (bossPool != null)
        {
            // Idle bosses are released the same way, after bossPool is cleared and set to null.
            LinkedList<Boss> releaseTargets = new LinkedList<Boss>();
            foreach (KeyValuePair<int, Boss> data in bossPool)
            {
                releaseTargets.AddFirst(data.Value);
            }

            bossPool.Clear();
            bossPool = null;
            foreach( Boss boss in releaseTargets ) {
                boss.Release();
            }
        }
        // Runs after the caches are dropped so the prefab assets they referenced can be unloaded;
        // Resources.UnloadUnusedAssets returns an asynchronous operation that is not awaited here.
        Resources.UnloadUnusedAssets();
    }
    void OnDestroy()
    {
        // Clears Instance so that callers checking it for null stop using this destroyed manager.
        _instance = null;
    }

    void LateUpdate()
    {
        // Removes one pending enemy from EnemyList per frame. If five enemies are removed in one
        // frame, the last leaves EnemyList four frames after the first; while UnitControlManager
        // or its list is missing, the queue is not drained.
        if(pendingEnemyRemovals.Count > 0 )
        if (UnitControlManager.Instance != null && UnitControlManager.Instance.EnemyList != null)
            UnitControlManager.Instance.EnemyList.Remove(pendingEnemyRemovals.Dequeue());
    }
}
