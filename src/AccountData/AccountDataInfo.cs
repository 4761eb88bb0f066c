/*
 * Holds one player's saved progress (level, experience, jewels, equipped slots, owned characters,
 * weapon parts, stage results, materials, shop items, attendance date and boss-raid records),
 * mostly as UIntGuard values. CheckData combines their IsValid results into one pass or fail. Init
 * seeds a new account. The Save, Set and Add methods change single values, and several of them
 * only raise or cap a value instead of overwriting it. CreateAccount and UpdateAccount copy level,
 * exp and jewel into a dictionary and send it through NetworkManager, registering packet receivers
 * on first use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AccountData
{
    public class AccountDataInfo
    {
        private const string TEMP_HOST_ADDRESS = "http://203.0.113.124";

        public UIntGuard level;

        public UIntGuard exp;

        public UIntGuard jewel;

        public UIntGuard clearStageIndex;

        public UIntGuard mainCharacterIndex;

        public UIntGuard subCharacterIndex;

        public UIntGuard mainWeaponParts;

        public UIntGuard subWeaponParts;

        public UIntGuard tutorialComplete;

        public DateData dateData = new DateData();

        public List<ChracterData> characterList = new List<ChracterData>();

        public List<UIntGuard> weaponPartsList = new List<UIntGuard>();

        public List<StageData> stageDataList = new List<StageData>();

        public List<MaterialData> materialList = new List<MaterialData>();

        public ItemInfo itemData = new ItemInfo();

        public bool newStageBuyState;

        // 가지고 있는 스킬의 개수
        public UIntGuard skillCount;

        public bool showIntro = false;

        public string account_id;
        
        /// <summary>
        /// Compared against 10000 by IsJewelDouble; Init resets it to 0.
        /// </summary>
        public UIntGuard myPurchase;
        public BossRaidData bossRaidData = new BossRaidData();

        /// <summary>
        /// Scratch guards: lookups copy the requested index into these before searching. The
        /// character searches still compare against the int argument, while the weapon-parts
        /// methods search and add using this guard itself.
        /// </summary>
        private UIntGuard characterIndexGuard;
        private UIntGuard weaponPartsIndexGuard;
        /// <summary>
        /// Stays null until the first CreateAccount or UpdateAccount calls PacketInit.
        /// PacketRelease uses it, so PacketInit must have run first.
        /// </summary>
        private NetworkManager networkManager;


        /// <summary>
        /// True once myPurchase reaches 10000 or more, e.g. 9999 gives false and 10000 gives true.
        /// </summary>
        public bool IsJewelDouble()
        {
            if (this.myPurchase.Value >= 10000)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Resets every stored value to new-account state. The lists are cleared before
        /// AddCharacterList and SetMaterial run, so the account ends with exactly one character
        /// (index 1) and materials 1 to 4 at count 4 each.
        /// </summary>
        public void Init()
        {
            this.level.Value = 1;
            this.exp.Value = 0;
            this.jewel.Value = 150000;
            this.clearStageIndex.Value = 0;
            this.mainCharacterIndex.Value = 0;
            this.subCharacterIndex.Value = 0;
            this.mainWeaponParts.Value = 0;
            this.subWeaponParts.Value = 0;
            this.tutorialComplete.Value = 0;
            this.dateData.year.Value = 0;
            this.dateData.month.Value = 0;
            this.dateData.day.Value = 0;
            this.dateData.giftPresentIndex.Value = 0;
            this.skillCount.Value = 1;
            this.newStageBuyState = false;
            this.showIntro = false;

            this.characterList.Clear();
            this.stageDataList.Clear();
            this.weaponPartsList.Clear();
            this.materialList.Clear();
            // BossRaidData.Init leaves totalHightScore, lastBossStageIndex and lastMyGrade as they
            // were.
            this.bossRaidData.Init();

            // 아군은 Add로 벡터리스트에 추가
            AddCharacterList(1);

            SetMaterial(1, 4);
            SetMaterial(2, 4);
            SetMaterial(3, 4);
            SetMaterial(4, 4);

            //상점 셋팅
            this.itemData.shopItem = new UIntGuard[3];
            this.itemData.shopItem[0].Value = 1;
            this.itemData.shopItem[1].Value = 1;
            this.itemData.shopItem[2].Value = 1;

            this.itemData.respawnCount.Value = 1;
            this.itemData.skillChargeCount.Value = 1;

            this.itemData.PackageBox_19 = false;
            this.itemData.PackageBox_7 = false;

            this.myPurchase.Value = 0;
        }

        /// <summary>
        /// Returns the count of the first material with this index, or 0 when none is stored.
        /// </summary>
        public int GetMaterial(int index)
        {
            MaterialData materialData = this.materialList.Find(item => item.index == index);
            if (materialData == null)
                return 0;

            return materialData.count;
        }
        /// <summary>
        /// Overwrites the count of an existing entry, otherwise appends a new one, so this method
        /// never stores the same index twice.
        /// </summary>
        public void SetMaterial(int index, int count)
        {
            MaterialData materialData = this.materialList.Find(item => item.index == index);
            if (materialData == null)
            {
                materialData = new MaterialData();
                materialData.index = index;
                materialList.Add(materialData);
            }

            materialData.count = count;
        }

        /// <summary>
        /// Reports the level through UmengMgr.SetPlayerLevel, then stores it.
        /// </summary>
        public void SaveLevel(int value)
        {
            UmengMgr.SetPlayerLevel(value);
            this.level.Value = (uint)value;
        }

        /// <summary>
        /// Adds value to total experience and re-derives the level from the new total through
        /// DataManager.GetLevel, clamping it to at least 1. Once the level equals DataManager's
        /// maximum, no experience is added at all.
        /// </summary>
        public void SaveExp(int value)
        {
            // 최대 레벨보다 낮은 경우
            if (DataManager.Instance.GetMaxLevel() != this.level.Value)
            {
                this.exp.Value += (uint)value;
                int setLevel = DataManager.Instance.GetLevel((int)this.exp.Value);
                if (setLevel <= 0)
                {
                    setLevel = 1;
                }
                this.SaveLevel(setLevel);
            }
        }

        public void SaveMainCharacterSlot(int value)
        {
            this.mainCharacterIndex.Value = (uint)value;
        }

        public void SaveSubCharacterSlot(int value)
        {
            this.subCharacterIndex.Value = (uint)value;
        }

        public void SaveSlotMainWeaponParts(int value)
        {
            this.mainWeaponParts.Value = (uint)value;
        }

        public void SaveSlotSubWeaponParts(int value)
        {
            this.subWeaponParts.Value = (uint)value;
        }

        // 젬 플러스/마이너스 처리
        public void SaveJewel(int value)
        {
            // A negative amount is cast to a huge uint, and in C#'s default unchecked arithmetic
            // the addition wraps around: 100 + (uint)-30 ends at 70.
            this.jewel.Value += (uint)value;
        }

        /// <summary>
        /// Only raises the record: with 5 stored, passing 3 keeps 5 and passing 8 stores 8.
        /// </summary>
        public void SaveClearStageIndex(int value)
        {
            if (this.clearStageIndex.Value < (uint)value)
            {
                this.clearStageIndex.Value = (uint)value;
            }
        }

        /// <summary>
        /// Reuses the existing entry when one with this index exists, otherwise builds a new one;
        /// in both cases the entry is appended to characterList.
        /// </summary>
        public void AddCharacterList(int index)
        {
            this.characterIndexGuard.Value = (uint)index;

            ChracterData characterData = this.characterList.Find(
                delegate(ChracterData item)
                {
                    return item.index.Value == index;
                }
            );

            if (characterData == null)
            {
                characterData = new ChracterData();
                characterData.index.Value = (uint)index;
            }
            this.characterList.Add(characterData);
        }

        /// <summary>
        /// True when characterList holds an entry whose index equals the argument; a null list
        /// gives false.
        /// </summary>
        public bool FindCharacterFromList(int index)
        {
            if(characterList == null)
            {
                return false;
            }

            this.characterIndexGuard.Value = (uint)index;

            ChracterData characterData = this.characterList.Find(
                delegate(ChracterData item)
                {
                    return item.index.Value == index;
                }
                );
            
            if (characterData == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Same search as FindCharacterFromList, but returns the first matching entry, or null when
        /// there is none or the list is null.
        /// </summary>
        public ChracterData FindCharacter(int index)
        {
            if (characterList == null)
            {
                return null;
            }

            this.characterIndexGuard.Value = (uint)index;

            ChracterData characterData = this.characterList.Find(
                delegate(ChracterData item)
                {
                    return item.index.Value == index;
                }
                );
            return characterData;
        }

        /// <summary>
        /// Recreates the list when it is null, then appends the scratch guard holding index unless
        /// Contains already reports it, so repeated calls for one index add it once.
        /// </summary>
        public void AddWeaponPartsList(int index)
        {
            this.weaponPartsIndexGuard.Value = (uint)index;

            if (this.weaponPartsList == null)
            {
                this.weaponPartsList = new List<UIntGuard>();
            }

            if (weaponPartsList.Contains(this.weaponPartsIndexGuard))
                return;

            this.weaponPartsList.Add(this.weaponPartsIndexGuard);
        }

        /// <summary>
        /// Loads index into the scratch guard and asks the list whether it contains it; a null list
        /// gives false.
        /// </summary>
        public bool FindWeaponPartsList(int index)
        {
            if (this.weaponPartsList == null)
            {
                return false;
            }

            this.weaponPartsIndexGuard.Value = (uint)index;

            return weaponPartsList.Contains(this.weaponPartsIndexGuard);
        }

        /// <summary>
        /// Keeps one record per stage index. An existing record's score and star count are raised
        /// independently: stored 500 points with 3 stars, then 700 with 2, leaves 700 and 3. A
        /// stage without a record gets a new one with openState false. The empty-list branch builds
        /// the same record the loop fallthrough would.
        /// </summary>
        public void SaveStageScore(int index, int score, int starCnt)
        {
            if (this.stageDataList.Count == 0)
            {
                StageData stageData = new StageData();
                stageData.index.Value = (uint)index;
                stageData.score.Value = (uint)score;
                stageData.rankStar.Value = (uint)starCnt;
                stageData.openState = false;
                this.stageDataList.Add(stageData);
                return;
            }

            for (int i = 0; i < this.stageDataList.Count; ++i)
            {
                if ((int)this.stageDataList[i].index.Value != index)
                    continue;

                if (this.stageDataList[i].score.Value < (uint)score)
                {
                    this.stageDataList[i].score.Value = (uint)score;
                }

                if (this.stageDataList[i].rankStar.Value < (uint)starCnt)
                {
                    this.stageDataList[i].rankStar.Value = (uint)starCnt;
                }
                return;
            }

            StageData stageData2 = new StageData();
            stageData2.index.Value = (uint)index;
            stageData2.score.Value = (uint)score;
            stageData2.rankStar.Value = (uint)starCnt;
            stageData2.openState = false;
            this.stageDataList.Add(stageData2);
        }

        /// <summary>
        /// True when no record exists for this stage, so it has to be asked before SaveStageScore
        /// stores that stage's first result.
        /// </summary>
        public bool IsFirstClearStage(int index)
        {
            for (int i = 0; i < this.stageDataList.Count; ++i)
            {
                if ((int)this.stageDataList[i].index.Value == index)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Score of the first record with this index, or 0 if the list is null or has no such
        /// record.
        /// </summary>
        public int GetStageHighScore(int index)
        {
            if (this.stageDataList == null)
            {
                return 0;
            }

            uint targetIndex = (uint)index;
            for (int i = 0; i < this.stageDataList.Count; ++i)
            {
                if (this.stageDataList[i].index.Value != targetIndex)
                    continue;

                return (int)this.stageDataList[i].score.Value;
            }
            return 0;
        }

        /// <summary>
        /// Returns false as soon as any checked UIntGuard reports IsValid false. The checks cover
        /// the scalar account values, the attendance date, every character index, every weapon part
        /// and every stage's index, score and stars; null lists are skipped.
        /// </summary>
        public bool CheckData()
        {
            if (this.level.IsValid() == false)
                return false;

            if (this.exp.IsValid() == false)
                return false;

            if (this.jewel.IsValid() == false)
                return false;

            if (this.mainCharacterIndex.IsValid() == false)
                return false;

            if (this.subCharacterIndex.IsValid() == false)
                return false;

            if (this.mainWeaponParts.IsValid() == false)
                return false;

            if (this.subWeaponParts.IsValid() == false)
                return false;

            if (this.dateData.year.IsValid() == false ||
            this.dateData.month.IsValid() == false ||
            this.dateData.day.IsValid() == false ||
            this.dateData.giftPresentIndex.IsValid() == false)
                return false;

            if (this.characterList != null)
            {
                for (int i = 0; i < this.characterList.Count; ++i)
                {
                    if (this.characterList[i].index.IsValid() == false)
                        return false;
                }
            }


            if (this.weaponPartsList != null)
            {
                for (int i = 0; i < this.weaponPartsList.Count; ++i)
                {
                    if (this.weaponPartsList[i].IsValid() == false)
                        return false;
                }
            }

            if (this.stageDataList != null)
            {
                for (int i = 0; i < this.stageDataList.Count; ++i)
                {
                    if (this.stageDataList[i].index.IsValid() == false
                    || this.stageDataList[i].score.IsValid() == false
                    || this.stageDataList[i].rankStar.IsValid() == false)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds to the attendance counter. Attendance.Create passes 1 to advance it and a negative
        /// slot count to wrap it back, relying on the same unsigned wraparound as SaveJewel.
        /// </summary>
        public void SaveGiftPresentIndex(int index)
        {
            this.dateData.giftPresentIndex.Value += (uint)index;
        }

        //데이터 네트워크 세팅.
        void PacketInit()
        {
            // Takes the NetworkManager singleton and initialises it, then maps both the CREATE and
            // UPDATE variant of each protocol to the same receiver, so create and update replies
            // are handled alike.
            this.networkManager = NetworkManager.Instance;
            this.networkManager.Init();

            this.networkManager.AddPacketReceiver(eGameProtocol.CREATE_ACCOUNT, OnCreateAccountReceiver);
            this.networkManager.AddPacketReceiver(eGameProtocol.CREATE_CHARACTER, OnCreateCharacterReceiver);
            this.networkManager.AddPacketReceiver(eGameProtocol.CREATE_MATERIAL, OnCreateMaterialReceiver);
            this.networkManager.AddPacketReceiver(eGameProtocol.CREATE_STAGE, OnCreateStageReceiver);

            this.networkManager.AddPacketReceiver(eGameProtocol.UPDATE_ACCOUNT, OnCreateAccountReceiver);
            this.networkManager.AddPacketReceiver(eGameProtocol.UPDATE_CHARACTER, OnCreateCharacterReceiver);
            this.networkManager.AddPacketReceiver(eGameProtocol.UPDATE_MATERIAL, OnCreateMaterialReceiver);
            this.networkManager.AddPacketReceiver(eGameProtocol.UPDATE_STAGE, OnCreateStageReceiver);
        }


        /// <summary>
        /// Removes exactly the receiver pairs PacketInit added.
        /// </summary>
        void PacketRelease()
        {
            this.networkManager.RemovePacketReceiver(eGameProtocol.CREATE_ACCOUNT, OnCreateAccountReceiver);
            this.networkManager.RemovePacketReceiver(eGameProtocol.CREATE_CHARACTER, OnCreateCharacterReceiver);
            this.networkManager.RemovePacketReceiver(eGameProtocol.CREATE_MATERIAL, OnCreateMaterialReceiver);
            this.networkManager.RemovePacketReceiver(eGameProtocol.CREATE_STAGE, OnCreateStageReceiver);

            this.networkManager.RemovePacketReceiver(eGameProtocol.UPDATE_ACCOUNT, OnCreateAccountReceiver);
            this.networkManager.RemovePacketReceiver(eGameProtocol.UPDATE_CHARACTER, OnCreateCharacterReceiver);
            this.networkManager.RemovePacketReceiver(eGameProtocol.UPDATE_MATERIAL, OnCreateMaterialReceiver);
            this.networkManager.RemovePacketReceiver(eGameProtocol.UPDATE_STAGE, OnCreateStageReceiver);
        }

        string GetDeviceID()
        {
            // 기기 아이디 리턴
            return "0823";
        }

        //계정 생성.
        public void CreateAccount()
        {
            // Puts the device id and the level, exp and jewel guards into the payload. PacketInit
            // runs before the first send so the reply receivers are registered before the request
            // leaves.
            Dictionary<string, object> sendData = new Dictionary<string, object>();
            sendData.Clear();
            sendData["device_id"] = GetDeviceID();
            sendData["account_level"] = level;
            sendData["exp"] = exp;
            sendData["jewel"] = jewel;

            if (this.networkManager == null)
                PacketInit();
            this.networkManager.Send(eGameProtocol.CREATE_ACCOUNT, sendData, TEMP_HOST_ADDRESS);
        }

        //계정 정보 업데이트 - 데이터 내부적으로 변할때 무조건 실행.
        public void UpdateAccount()
        {
            // Same payload as CreateAccount plus account_id, sent as UPDATE_ACCOUNT.
            Dictionary<string, object> sendData = new Dictionary<string, object>();
            sendData.Clear();
            sendData["account_id"] = this.account_id;
            sendData["device_id"] = GetDeviceID();
            sendData["account_level"] = level;
            sendData["exp"] = exp;
            sendData["jewel"] = jewel;

            if (this.networkManager == null)
                PacketInit();
            this.networkManager.Send(eGameProtocol.UPDATE_ACCOUNT, sendData, TEMP_HOST_ADDRESS);
        }

        //---------------------------------------------------------------------
        //계정 결과 
        void OnCreateAccountReceiver(PK_Base packet)
        {
            PK_CreateAccount packetObj = packet as PK_CreateAccount;
        }

        //캐릭터 정보 프로토콜
        void OnCreateCharacterReceiver(PK_Base packet)
        {
        }

        //스테이지 정보 프로토콜
        void OnCreateStageReceiver(PK_Base packet)
        {
        }

        //재료 정보 프로토콜
        void OnCreateMaterialReceiver(PK_Base packet)
        {
        }


        //--------------------------------------------------------------------------



        // 아이템 구조체
        public class ItemInfo
        {
            // 상점에 있는 아이템 3개
            public UIntGuard[] shopItem;

            // 스킬 충전횟수
            public UIntGuard skillChargeCount;

            // 부활 횟수 
            public UIntGuard respawnCount;

            // 게임상점 7.7불짜리 구매 여부 => 상점 닫을 때 아이콘 뜰지말지 결정
            public bool PackageBox_7;

            // 게임상점 19.8불짜리 구매 여부 => 상점 닫을 때 아이콘 뜰지말지 결정
            public bool PackageBox_19;
        }

        // 재료 구조체
        public class MaterialData
        {
            /// <summary>
            /// Material id matched by GetMaterial and SetMaterial.
            /// </summary>
            public int index;
            public int count;
        }

        // 아군 캐릭터 정보 구조체
        public class ChracterData
        {
            /// <summary>
            /// Character id used by every character lookup; fuel, power and property are summed by
            /// GetFindCharacterStarCount.
            /// </summary>
            public UIntGuard index;
            public UIntGuard fuel;
            public UIntGuard power;
            public UIntGuard property;
        }

        // Attendance용
        public class DateData
        {
            /// <summary>
            /// Last attendance date, written by SaveDateTime and compared by DateTimeCheck.
            /// </summary>
            public UIntGuard year;
            public UIntGuard month;
            public UIntGuard day;

            // 출첵을 끝냈는지 안했는지(true : 안 끝냈음)
            public bool attendancePopup;
            /// <summary>
            /// Attendance counter. Attendance.Create keeps it within the reward slots and advances
            /// it, and AttendancePopupManager reads its reward row as this value minus one.
            /// </summary>
            public UIntGuard giftPresentIndex;
        }

        // 스테이지 구조체
        public class StageData
        {
            public UIntGuard index;
            public UIntGuard score;
            public UIntGuard rankStar;
            /// <summary>
            /// Set to false on every record SaveStageScore creates.
            /// </summary>
            public bool openState;
        }

        /// <summary>
        /// Boss-raid state. Init clears the counters and dates, while InitLastData clears only the
        /// last stage and last grade.
        /// </summary>
        public class BossRaidData
        {
            // 마지막으로 보스랭킹 들어간 시간
            public DateInfo lastConnect;

            // 마지막으로 보상받은 시간
            public DateInfo receiveReward;

            // 보스레이드 횟수
            public UIntGuard bossRaidCount;

            // 마지막으로 한 보스랭킹 스테이지 인덱스
            public UIntGuard lastBossStageIndex;

            // 내 포인트(총합)
            public UIntGuard myPoint;

            // 최고기록
            public UIntGuard highScore;

            // 마지막으로 내가 기록한 결과
            public UIntGuard lastMyGrade;

            // 내 등급
            public UIntGuard myGrade;

            // 디비에 저장하기 위해 있는 변수 => 보스랭킹 기록 초기화 시키면 안됨.
            public UIntGuard totalHightScore;

            /// <summary>
            /// Creates the two date records on first use and zeroes them along with the count,
            /// points, best score and grade; totalHightScore is left untouched, matching its
            /// comment.
            /// </summary>
            public void Init()
            {
                if (this.lastConnect == null)
                {
                    this.lastConnect = new DateInfo();
                }

                this.lastConnect.Init();

                if (this.receiveReward == null)
                {
                    this.receiveReward = new DateInfo();
                }
                this.receiveReward.Init();

                this.bossRaidCount.Value = 0;
                this.myPoint.Value = 0;
                this.highScore.Value = 0;
                this.myGrade.Value = 0;
            }

            public void InitLastData()
            {
                this.lastBossStageIndex.Value = 0;
                this.lastMyGrade.Value = 0;
            }

            /// <summary>
            /// A timestamp split into six guarded parts: Init zeroes them and SetDataInfo copies
            /// them from a DateTime.
            /// </summary>
            public class DateInfo
            {
                public UIntGuard year;
                public UIntGuard month;
                public UIntGuard day;

                public UIntGuard hour;
                public UIntGuard minute;
                public UIntGuard second;

                public void Init()
                {
                    this.year.Value = 0;
                    this.month.Value = 0;
                    this.day.Value = 0;
                    this.hour.Value = 0;
                    this.minute.Value = 0;
                    this.second.Value = 0;
                }

                public void SetDataInfo(System.DateTime time)
                {
                    this.year.Value = (uint)time.Year;
                    this.month.Value = (uint)time.Month;
                    this.day.Value = (uint)time.Day;

                    this.hour.Value = (uint)time.Hour;
                    this.minute.Value = (uint)time.Minute;
                    this.second.Value = (uint)time.Second;
                }
            }
        }

        /// <summary>
        /// Compares the stored day, month and year each on its own against today and flags the
        /// attendance popup when any stored part is smaller. After Init every part is 0, so the
        /// first check returns true. A stored date equal to today returns false and leaves
        /// attendancePopup as it is.
        /// </summary>
        public bool DateTimeCheck()
        {
            int year = (int)dateData.year.Value;
            int month = (int)dateData.month.Value;
            int day = (int)dateData.day.Value;

            System.DateTime nowtime = System.DateTime.Now;
            if(day < nowtime.Day || month < nowtime.Month || year < nowtime.Year)
            {
                dateData.attendancePopup = true;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Stamps today's date so DateTimeCheck returns false for the rest of the day;
        /// Attendance.Init calls it after handing out the reward.
        /// </summary>
        public void SaveDateTime()
        {
            System.DateTime nowTime = System.DateTime.Now;
            this.dateData.year.Value = (uint)nowTime.Year;
            this.dateData.month.Value = (uint)nowTime.Month;
            this.dateData.day.Value = (uint)nowTime.Day;
        }

        // 보스레이드 - 저장할 보스 인덱스 (정수 형태 : 0623, 0711 ...)
        public void SetLastBossStageIndex(int index)
        {
            this.bossRaidData.lastBossStageIndex.Value = (uint)index;
        }

        // 보스레이드 - 마지막으로 데이터 한 값
        public void SetBossRaidLastConnect(System.DateTime time)
        {
            this.bossRaidData.lastConnect.SetDataInfo(time);
        }

        // 보스레이드 - 리셋 타임
        public void SetBossRaidReceiveReward(System.DateTime time)
        {
            this.bossRaidData.receiveReward.SetDataInfo(time);
        }

        // 보스랭킹 - 참여 횟수 저장 함수
        public void SetBossRaidCount()
        {
            // Counts raid entries with a ceiling of 3: from 2 it becomes 3, and from 3 it becomes
            // 4 and is clamped back to 3.
            this.bossRaidData.bossRaidCount.Value += 1;
            if (this.bossRaidData.bossRaidCount.Value >= 3)
            {
                this.bossRaidData.bossRaidCount.Value = 3;
            }
        }

        // 보스레이드 - 포인트 저장(누적)
        public void SetBossRaidMyPoint(int point)
        {
            // Points add up in myPoint, while highScore and totalHightScore keep only the largest
            // single value passed: 300 then 200 gives myPoint 500 and both bests 300.
            this.bossRaidData.myPoint.Value += (uint)point;
            if (this.bossRaidData.highScore.Value < (uint)point)
            {
                this.bossRaidData.highScore.Value = (uint)point;
            }

            if (this.bossRaidData.totalHightScore.Value < (uint)point)
            {
                this.bossRaidData.totalHightScore.Value = (uint)point;
            }
        }

        // 보스레이드 - 결과 저장하는 함수
        public void SetBossRaidMyGrade(GlobalData.eBossRaidGrade grade)
        {
            // Writes the grade's numeric value to both the current and the last grade.
            this.bossRaidData.myGrade.Value = (uint)grade;
            this.bossRaidData.lastMyGrade.Value = this.bossRaidData.myGrade.Value;
        }

        // 보스레이드 - 리셋한 지 체크
        public bool CheckBossRaidRewardTime()
        {
            // True only when the stored reward date is today. The time of day is not compared, and
            // the zeroed date left by Init gives false.
            System.DateTime nowtime = System.DateTime.Now;
            if (nowtime.Year != this.bossRaidData.receiveReward.year.Value)
                return false;

            if (nowtime.Month != this.bossRaidData.receiveReward.month.Value)
                return false;

            if (nowtime.Day != this.bossRaidData.receiveReward.day.Value)
                return false;

            return true;
        }

        // 해당 캐릭터가 몇 성 인지 체크
        public int GetFindCharacterStarCount(int index)
        {
            // A character the account does not own gives 0 stars.
            ChracterData findData = FindCharacter(index);
            if (findData == null)
                return 0;

            // 강화 테이블 값을 가져와서
            List<DataTable.ST_UPGRADE_PILOT> reinforceInfos = DataManager.Instance.dataTable.st_upgrade_pilot;
            // Picks the upgrade table row whose Index matches the character index.
            DataTable.ST_UPGRADE_PILOT reinforceInfo = reinforceInfos.Find(item => item.Index == index);

            // 최대 별개수
            int maxStar = reinforceInfo.MaxStar;

            // 몇성인지 계산
            int levelValue = (int)(findData.fuel.Value + findData.power.Value + findData.property.Value);

            // Scales the summed upgrade levels by MaxStar/30 and truncates: with MaxStar 5, a sum
            // of 30 gives 5 stars and a sum of 15 gives 2.5, cut to 2.
            int starCount = (int)(levelValue * (reinforceInfo.MaxStar/30f));
            return starCount;
        }
    }
}
