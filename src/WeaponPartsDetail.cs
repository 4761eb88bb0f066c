/*
 * Shop preview of weapon parts. Init builds one WeaponParts object per row of the weapon-parts
 * table, puts the main character in its slot and resets the level timer. SetCurrentIndex picks the
 * row to show, skips rows not for sale in the direction of travel, and slides the old and new
 * parts between three slot transforms. Update raises the preview level once per second and wraps
 * at the constant max level. OnEquip equips a part the account owns, or else starts a purchase,
 * which checks jewels, records ownership, equips the part, deducts the price and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponPartsDetail : MonoBehaviour
{
    /// <summary>
    /// Holds one entry per table row in table order, so row positions index it directly; an entry
    /// is null where creation returned null.
    /// </summary>
    public List<WeaponParts> partsList = new List<WeaponParts>();
    /// <summary>
    /// Slot 1 is the shown center position; slots 0 and 2 are the positions on either side that
    /// parts slide to and from.
    /// </summary>
    public Transform[] partsSlideSlot = new Transform[3];
    /// <summary>
    /// -1 means nothing is shown yet, and the next SetCurrentIndex then places its part at the
    /// center without sliding.
    /// </summary>
    public int currentIndex = -1;
    private List<DataTable.ST_WEAPON_PARTS> dataTable;
    public Character mainCharacter;
    public tk2dTextMesh weaponName;
    public tk2dTextMesh equipBtn1;
    public tk2dTextMesh equipBtn2;
    public GameObject equipImg;
    public Transform characterSlot;
    public PackageGoods packageGoods;

    /// <summary>
    /// Seconds accumulated toward the next one-second level step.
    /// </summary>
    private float updateTime = 0;
    /// <summary>
    /// Current preview upgrade level, which Update cycles from 1 up to MaxLevel.
    /// </summary>
    private int weaponLevel = 1;

    public void Init()
    {
        Create();
        // Reset to -1 so the first selection after Init appears directly instead of sliding in.
        currentIndex = -1;
        CreateMainCharacter();
        weaponLevel = 1;
        updateTime = 0;
        equipBtn1.text = DataManager.Instance.GetString("ST_WEAPON_PARTS_SHOP_000003");
        equipBtn2.text = DataManager.Instance.GetString("ST_CHARACTERS_SHOP_000012");
    }

    private void CreateMainCharacter()
    {
        int characterIndex = 0;
        // A stored main character index of 0 falls back to character 1.
        if (DataManager.Instance.GetAccountData.mainCharacterIndex.Value == 0)
        {
            characterIndex = 1;
        }
        else
        {
            characterIndex = (int)DataManager.Instance.GetAccountData.mainCharacterIndex.Value;
        }
        UnitControlManager unitControlManager = MainMenuScene.Instance.unitControlManager;
        // The previous preview is hidden before a new one is requested from the unit control
        // manager.
        if (mainCharacter != null)
        {
            mainCharacter.gameObject.SetActive(false);
            mainCharacter = null;
        }
        unitControlManager.SetPreViewCharacter(characterIndex);
        mainCharacter = unitControlManager.PreViewCharacter;
        if (mainCharacter != null)
        {
            mainCharacter.gameObject.SetActive(true);
            mainCharacter.transform.parent = characterSlot;
            mainCharacter.transform.localPosition = Vector3.zero;
            mainCharacter.transform.localScale = Vector3.one;
        }
        // Projectiles are drawn 100 units beyond the slot's local z, and sub weapon attack and the
        // star wing effect are turned off for the preview.
        mainCharacter.MainWeapon.SetProjectileDepth(characterSlot.transform.localPosition.z + 100.0f);
        mainCharacter.SubWeaponSetAttact(false);
        mainCharacter.ShowFXStarWing(false);
    }

    private void Create()
    {
        // 리스트 할당해제
        Release();
        // 데이터 갱신
        dataTable = DataManager.Instance.dataTable.st_weapon_parts; 
        
        // 한번 생성하면 더이상 갱신안함, 닉스트 이하 무기는 추가가 될지는 미지수다. 
        if (partsList.Count > 0) {
            return;
        }
        // 생성
        int tableCount = dataTable.Count;
        for (int i = 0; i < tableCount; ++i)
        {
            // Added even when null or not for sale, so partsList stays aligned with the table's
            // row order.
            WeaponParts weaponParts = UnitManager.Instance.CreatePreWeaponPartsList(dataTable[i].Index);
            this.partsList.Add(weaponParts);
            // 판매하지 않는것들은 생성할 필요 없어.
            if (!dataTable[i].Sale || weaponParts == null)
            {
                // Rows not for sale keep their list entry but skip the setup below and are not
                // parented or hidden here.
                continue; 
            }

            // 캐스팅 타임을 맞춰줘야한다. 
            if (weaponParts.GetWeapon != null)
            {
                for(int y = 0; y < weaponParts.GetWeapon.Length; ++y)
                {
                    if(weaponParts.GetWeapon[y] == null)
                    {
                        continue;
                    }
                    if(weaponParts.GetWeapon[y].weaponLaunchType != eWeaponLaunchType.CASTING)
                    {
                        continue; 
                    }
                    // For the first weapon with the casting launch type, the center UI weapon is
                    // switched using castingTime[3], so that array needs at least four entries.
                    weaponParts.ChangeMainWeapon(weaponParts.centerUIWeaponIndex, weaponParts.GetWeapon[y].castingTime[3]);
                    break;
                }
            }

            // 보조무기 위치 일단 재설정
            Vector3 position = weaponParts.leftAnimController.transform.localPosition;
            // The row with Index 2 places the side weapons at x = -100 and 100; every other row
            // uses -120 and 120, keeping the left controller's y and z.
            if (dataTable[i].Index == 2)
            {
                weaponParts.leftAnimController.transform.localPosition = new Vector3(-100, position.y, position.z);
                weaponParts.rightAnimController.transform.localPosition = new Vector3(100, position.y, position.z);
            }
            else
            {
                weaponParts.leftAnimController.transform.localPosition = new Vector3(-120, position.y, position.z);
                weaponParts.rightAnimController.transform.localPosition = new Vector3(120, position.y, position.z);
            }
            
            // 본체 세팅
            weaponParts.transform.parent = transform;
            // Each part starts hidden at the center slot, at 1.2 times scale, with projectiles 160
            // units below this object's z.
            weaponParts.transform.position = partsSlideSlot[1].position;
            weaponParts.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            weaponParts.gameObject.SetActive(false);
            weaponParts.SetProjectileDepth(transform.position.z - 160.0f);

        }
    }

    public void SetCurrentTableIndex(int tableIndex)
    {
        // Maps a table Index value to its row position; a value not found falls back to row 0.
        int index = 0;
        for (int i = 0; i < dataTable.Count; ++i)
        {
            if (dataTable[i].Index == tableIndex)
            {
                index = i;
                break; 
            }
        }
        SetCurrentIndex(index);
    }

    private void Update()
    {
        UnitControlManager unitControlManager = MainMenuScene.Instance.unitControlManager;
        updateTime += Time.smoothDeltaTime;
        // Subtracting one second instead of resetting keeps the leftover time, so 1.02 becomes
        // 0.02.
        if (updateTime > 1.0f)
        {
            updateTime--;
            weaponLevel++;

            unitControlManager.PreViewCharacterUpgrade(weaponLevel);
            // A part must already be selected, because currentIndex is used directly as a list
            // position.
            partsList[currentIndex].Upgrade(weaponLevel);

            // Reaching MaxLevel sets the level to 0 and updateTime to 1.0, so the next frame with
            // any positive delta steps to level 1; with MaxLevel 10, the levels run 2 through 10
            // and then restart at 1.
            if (weaponLevel >= DataManager.Instance.GetConstantValue().MaxLevel)
            {
                weaponLevel = 0;
                updateTime = 1.0f;
            }
        }
    }

    public void UpdateUI()
    {
        weaponName.text = DataManager.Instance.GetString(dataTable[currentIndex].WeaponName);
        if (DataManager.Instance.GetAccountData.mainWeaponParts.Value == dataTable[currentIndex].Index)
        {
            equipImg.SetActive(true);
        }
        else
        {
            equipImg.SetActive(false);
        }
    }

    public void SetCurrentIndex(int index)
    {
        // Indices outside the table return without any change.
        if (DataManager.Instance.dataTable.st_weapon_parts.Count <= index || index < 0)
            return;

        // Every part is hidden first; the slide coroutines reactivate the two parts that move.
        for (int i = 0; i < partsList.Count; ++i)
        {
            if (partsList[i] != null)
                partsList[i].gameObject.SetActive(false);
        }

        // On the first selection the part is shown at the center with attack on, with no slide and
        // no sale check.
        if (currentIndex == -1)
        {
            currentIndex = index;
            partsList[currentIndex].gameObject.SetActive(true);
            partsList[currentIndex].SetAttack(true);
            partsList[currentIndex].transform.position = partsSlideSlot[1].position;
        }
        else
        {
            //방향 설정
            int next_index = index;
            bool moveRight = true;
            // Moving from the last row to 0 counts as right and from 0 to the last row as left, so
            // wrapping keeps its visual direction; otherwise the indices are compared. With 5
            // rows, 4 to 0 is right, 0 to 4 is left, and 1 to 3 is right.
            if ((DataManager.Instance.dataTable.st_weapon_parts.Count - 1) == this.currentIndex && index == 0)
            {
                moveRight = true;
            }
            else if (currentIndex == 0 && index == (DataManager.Instance.dataTable.st_weapon_parts.Count - 1))
            {
                moveRight = false;
            }
            else if (currentIndex < index)
            {
                moveRight = true;
            }
            else
            {
                moveRight = false;
            }

            //판매여부 검색
            while (!DataManager.Instance.dataTable.st_weapon_parts[next_index].Sale)
            {
                if (!moveRight)
                {
                    next_index--;
                    if (next_index < 0) next_index = (DataManager.Instance.dataTable.st_weapon_parts.Count - 1);
                }
                if (moveRight)
                {
                    next_index++;
                    if (next_index > (DataManager.Instance.dataTable.st_weapon_parts.Count - 1)) next_index = 0;
                }

                if (next_index == index)
                {
                    return;
                }
            }
            index = next_index;

            //슬라이드 애니메이션
            if (!moveRight)
            {
                // StopAllCoroutines cancels any slide in progress so that two animations don't
                // write the same positions. Moving left, the old part goes from the center to slot
                // 2 and the new one comes from slot 0; moving right, the new one comes from slot 2
                // and the old one goes to slot 0.
                StopAllCoroutines();
                StartCoroutine(SlideAni(partsSlideSlot[1], partsSlideSlot[2], partsList[currentIndex], 0.5f, false));
                StartCoroutine(SlideAni(partsSlideSlot[0], partsSlideSlot[1], partsList[index], 0.5f, true));
            }
            else
            {
                StopAllCoroutines();
                StartCoroutine(SlideAni(partsSlideSlot[2], partsSlideSlot[1], partsList[index], 0.5f, true));
                StartCoroutine(SlideAni(partsSlideSlot[1], partsSlideSlot[0], partsList[currentIndex], 0.5f, false));
            }
        }
        // currentIndex changes after the coroutines have started; they already hold their own part
        // references.
        currentIndex = index;
        UpdateUI();
    }

    /// <summary>
    /// Moves the part from one slot to the other over the given seconds using smoothDeltaTime,
    /// waiting a frame per step, then snaps it to the target. Attack stays off during the move;
    /// shot then decides whether the part ends active and firing or hidden.
    /// </summary>
    IEnumerator SlideAni(Transform from, Transform to, WeaponParts parts, float time, bool shot)
    {
        parts.gameObject.SetActive(true);
        parts.SetAttack(false);  // 깜빡임 때문에 임시로 false 
        float current = 0;
        float t = 0;
        while (current < time) {
            parts.transform.position = Vector3.Lerp(from.position, to.position, t);
            yield return 0;
            current += Time.smoothDeltaTime;
            t = current / time;
        }
        parts.transform.position = to.position;

        parts.SetAttack(shot);
        parts.gameObject.SetActive(shot);
    }

    //릴리즈
    public void Release()
    {
        for (int i = 0; i < partsList.Count; ++i)
        {
            if (partsList[i] == null)
                          continue;

            // DestroyImmediate removes the objects at once, so the list can be cleared and rebuilt
            // within the same frame.
            DestroyImmediate(partsList[i].gameObject);
            
        }
        partsList.Clear();
    }

    public void OnEquip()
    {
        // A part the account owns is equipped directly; otherwise the purchase flow starts. The
        // save and the UI refresh below run in both cases, even while a purchase popup is still
        // open.
        if (DataManager.Instance.GetAccountData.FindWeaponPartsList(this.dataTable[this.currentIndex].Index))
        {
            DataManager.Instance.GetAccountData.SaveSlotMainWeaponParts(dataTable[currentIndex].Index);

            //effect sound
            MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_Purchase");
        }
        else
        {
            BuyWeaponParts();
        }
        DataManager.Instance.SaveToPlayerPrefabs();
        this.UpdateUI();
        MainMenuScene.Instance.lowerViewManager.partsSelect.OnRightSetting();
    }

    public void BuyWeaponParts()
    {
        MainMenuScene.Instance.lobbySound.PlayOneShotAudio("Button_04");
        //구매 팝업 열기 
        int price = DataManager.Instance.GetPartsShopCashForBuy(dataTable[currentIndex].Index);
        // A price of 0 completes the purchase at once; otherwise the popup calls OnBuyComplete
        // when confirmed.
        if (price != 0)
        {
            //eventCode, Type(charIndex) ,nextAct, cancelAct, object param 
            PopupManager.Instance.OpenPopup("Purchase", 0, this.OnBuyComplete, null, "ST_PURCHASE_0000003", price);
        }
        else
        {
            OnBuyComplete();
        }
    }

    public void OnBuyComplete()
    {
        DataManager manager = DataManager.Instance;
        int currentPrice = manager.GetPartsShopCashForBuy(dataTable[currentIndex].Index);
        int currentJewel = (int)manager.GetAccountData.jewel.Value;
        // With fewer jewels than the price, the property shop opens and nothing is recorded or
        // deducted.
        if (currentJewel < currentPrice)
        {
            PopupManager.Instance.OpenPopup("PropertyShop", 0, null, null);
            return;
        }

        // 용품 구매 성공 유메잉 전송
        UmengMgr.Buy(dataTable[currentIndex].Name, 1, currentPrice);
        
        //effect sound
        MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_Purchase");

        // 유저 데이터에 저장.

        manager.GetAccountData.AddWeaponPartsList(dataTable[currentIndex].Index);
        // The bought part is recorded, equipped right away, and its price is passed to SaveJewel
        // as a negative amount.
        manager.GetAccountData.SaveSlotMainWeaponParts(this.dataTable[this.currentIndex].Index);
        manager.GetAccountData.SaveJewel(-currentPrice);


        MainMenuScene.Instance.upperViewManager.property.SetJewelCoinText();
        manager.SaveToPlayerPrefabs();
        MainMenuScene.Instance.lowerViewManager.partsSelect.OnRightSetting();
    }

}
