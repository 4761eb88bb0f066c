/*
 * Runs a pilot's three upgrade slots (fuel, power and property) for the character picked by an
 * index into st_character. Init stores the two callbacks and wires each UpgradeSlot to Upgrade.
 * Render then caches the account's character data and the st_upgrade_pilot table, and redraws each
 * slot through GuageCheck and TextData. When a slot fires Upgrade, the matching stat method checks
 * materials with ButtonCheck, takes jewels in Purchase, raises the level by one, deducts materials
 * in SetMaterial and redraws that slot. Render must run before Upgrade, because Index,
 * chracterData and upgrade are shared state set only there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeSlotMgr : MonoBehaviour
{
    public Animator successAnim;
    public tk2dSpriteAnimator spriteAnim;

	public UpgradeSlot[] upgradeSlot;
	public Animation selectAnim1;
	public Animation selectAnim2;

	public tk2dSprite sprite1;
	public tk2dSprite sprite2;
	public Transform[] transMaterial1;

    public delegate void OnAccountMaterialRenderHandler(int slot1, int slot2);
    public delegate void OnAccountShortageMaterialHandler(int index);

	/// <summary>
	/// Pilot index into both st_character and st_upgrade_pilot. It is set by Render and read by
	/// every gauge and upgrade method.
	/// </summary>
	private int Index;
	/// <summary>
	/// Account record whose fuel, power and property values are the current level of each slot. The
	/// upgrade methods write level + 1 back into it.
	/// </summary>
	private AccountData.AccountDataInfo.ChracterData chracterData;
	private List<DataTable.ST_UPGRADE_PILOT> upgrade;
    private OnAccountMaterialRenderHandler onAccountMaterial;
    private OnAccountShortageMaterialHandler onShortageMaterial;

	public StarUpgradeAction starUpgradeAction;

	// index는 조종사 번호, 데이터 테이블 가져오기 위해
	public void Init(int index, OnAccountMaterialRenderHandler handler1, OnAccountShortageMaterialHandler handler2)
	{
        var manager = DataManager.Instance;
		var data = manager.dataTable;

        // Each handler is stored only while none is held, so a later Init with a different handler
        // keeps the first one.
        if (onAccountMaterial == null)
        {
            onAccountMaterial = handler1;
        }
		
        if (onShortageMaterial == null)
        {
            onShortageMaterial = handler2;
        }

		for(int i = 0; i < upgradeSlot.Length; i++)
		{
			// Slot i's label key ends in i + 2, giving keys ending 2, 3 and 4. Render at the end
			// calls TextData, which rewrites these labels with values added.
			upgradeSlot[i].Init(i, index, Upgrade);

			//모든 조종사 경운 공통으로 쓴다..
			upgradeSlot[i].valueText.text = manager.GetString("ST_PIOLOT_UPGRADE_00000" + (i + 2));
		}

		Render(index);
	}

	// 조종사 번호로 (index)
    public void Render(int index, bool click = false)
	{
		var manager = DataManager.Instance;
		var data = manager.dataTable;
		
		starUpgradeAction.Render(index);

		// The account lookup is keyed by the character row's own Index, not by the pilot index
		// passed in.
		int charIndex = DataManager.Instance.dataTable.st_character[index].Index;
		chracterData = DataManager.Instance.GetAccountData.FindCharacter(charIndex);
		upgrade = data.st_upgrade_pilot;
		// These fields must be set before the GuageCheck calls, which read Index, chracterData and
		// upgrade. click is passed on to UpgradeSlot.Render.
		Index = index;


        GuageCheck(0, click);
        GuageCheck(1, click);
        GuageCheck(2, click);
	}

	// dataValue = 데이터 테이블에서 해당 값을 찾기위한 인덱스
	// upgrade = 해당 조종사의 강화 정보
	// slotIndex = 강화 슬롯의 인덱스
	public bool ButtonCheck(int slotIndex, UpgradeInfo info, int dataValue)
	{
		var manager = DataManager.Instance;
		var data = manager.dataTable;

		// The current level indexes the per-level material ids and counts. For example, at level 2
		// the slot needs Material1Count[2] of material Material1[2] and Material2Count[2] of
		// material Material2[2].
		int material1Slot = info.Material1[dataValue];
		int material2Slot = info.Material2[dataValue];

		int material1Value = info.Material1Count[dataValue];
		int material2Value = info.Material2Count[dataValue];
		
		// Each material is tested again inside the block, so each short one plays its own shortage
		// animation and raises its own callback. The result is false if either is short, and
		// nothing is spent here.
		if(manager.GetAccountData.GetMaterial(material1Slot) < material1Value ||
		   manager.GetAccountData.GetMaterial(material2Slot) < material2Value)
		{
			if(manager.GetAccountData.GetMaterial(material1Slot) < material1Value)
			{
				upgradeSlot[slotIndex].shortageAnim1.Play();
				ShortageMaterial(material1Slot);
            }
            if(manager.GetAccountData.GetMaterial(material2Slot) < material2Value)
			{
				upgradeSlot[slotIndex].shortageAnim2.Play();
				ShortageMaterial(material2Slot);
			}

			return false;
		}

		return true;
	}

	private void ShortageMaterial(int slotIndex)
	{
		var manager = DataManager.Instance;
		var data = manager.dataTable;

		int convert = 0;

		// Turns a material id into its row position in st_upgrade_material for the shortage
		// callback. With duplicate ids the last matching row wins; with no match, row 0 is
		// reported.
		for (int i = 0; i < data.st_upgrade_material.Count; i++)
		{
			if (slotIndex == data.st_upgrade_material[i].Index)
			{
				convert = i;
			}
		}

		if (onShortageMaterial != null)
		{
			onShortageMaterial(convert);
		}
	}

	// 강화가 가능할 때, Value와 Max 표시
    private void MaxIcon(int slotIndex, bool show)
    {
        // The max icon and the price label are shown in turn: the price hides whenever the max
        // icon shows.
        upgradeSlot[slotIndex].maxIcon.SetActive(show);

        if (show)
        {
            upgradeSlot[slotIndex].price.gameObject.SetActive(false);
        }
        else
        {
            upgradeSlot[slotIndex].price.gameObject.SetActive(true);
        }
    } 

	// slotIndex = 강화 슬롯의 인덱스
    private void GuageCheck(int slotIndex, bool click = false)
    {
        UpgradeInfo info = null;
        int dataValue = 0;

		switch (slotIndex)
		{
			case 0:
				dataValue = (int)chracterData.fuel.Value;
				info = upgrade[Index].Fuel;
				TextData(info, slotIndex, dataValue);
				break;
			case 1:
				dataValue = (int)chracterData.power.Value;
				info = upgrade[Index].Power;
				TextData(info, slotIndex, dataValue);
				break;
			case 2:
				dataValue = (int)chracterData.property.Value;
				info = upgrade[Index].Property;
				TextData(info, slotIndex, dataValue);
				break;
		}

		// A level at or past the last entry of info.Value counts as maxed. For example, with five
		// entries, level 4 and above shows the max icon and hides the price.
		if (dataValue >= info.Value.Length - 1)
		{
			MaxIcon(slotIndex, true);
		}
		else
		{
			MaxIcon(slotIndex, false);
		}

		upgradeSlot[slotIndex].Render(Index, info, dataValue, click);
	}

	private void TextData(UpgradeInfo info, int slotIndex, int dataValue)
	{
		int value = 0;
		string nextValue = string.Empty;
		string propertyType = string.Empty;

		// value is the UI number for the current level. nextValue holds the next level's UI number
		// after the ^cff0f prefix and is left empty at the last entry. For example, with UI {10,
		// 20, 30} at level 1 on slot 0, the text is label, five spaces, 20, then "^cff0f (30)".
		propertyType = DataManager.Instance.GetString("ST_PIOLOT_UPGRADE_00000" + (slotIndex + 2));
		value = info.UI[dataValue];

		if (dataValue >= info.UI.Length - 1)
		{
			nextValue = string.Empty;
		}
		else if (slotIndex == 2)
		{
			nextValue = "^cff0f (" + info.UI[dataValue + 1].ToString() + "%)";
		}
		else
		{
			nextValue = "^cff0f (" + info.UI[dataValue + 1].ToString() + ")";
		}

		// The spacing before the value differs per slot (five, four and two spaces), and only slot
		// 2 adds a % after the current value.
		if (slotIndex == 0)
		{
			upgradeSlot[slotIndex].valueText.text = propertyType + "     " + value + nextValue;
		}
		else if (slotIndex == 1)
		{
			upgradeSlot[slotIndex].valueText.text = propertyType + "    " + value + nextValue;
		}
		else if (slotIndex == 2)
		{
			upgradeSlot[slotIndex].valueText.text = propertyType + "  " + value + "%" + nextValue;
		}
	}

    /// <summary>
    /// Called by a slot through the handler given in Init, with materialSlot.Index choosing the
    /// stat. The star count is read before and after, so the star sequence starts only when this
    /// upgrade raised it.
    /// </summary>
    private void Upgrade(UpgradeSlot.MaterialSlot materialSlot)
	{
		var manager = DataManager.Instance;
		AccountData.AccountDataInfo accountInfo = manager.GetAccountData;
		
		int charIndex = manager.dataTable.st_character[Index].Index;
		var materialTable = manager.dataTable.st_upgrade_material;
		
		// 강화 이전의 1~3 slot 재화 체크용.
		int[] beforMaterial = new int[materialTable.Count];
		for (int i = 0; i < materialTable.Count; i++)
		{
			beforMaterial[i] = accountInfo.GetMaterial(materialTable[i].Index);
		}
		
		// 이전 generl 스킬 개방 계급
		int beforGerneralStarCount = manager.GetAccountData.GetFindCharacterStarCount((int)chracterData.index.Value);

		switch(materialSlot.Index)
		{
			case 0:
				FuelUpgrade(materialSlot);
				break;
			case 1:
				PowerUpgrade(materialSlot);
				break;
			case 2:
				PropertyUpgrade(materialSlot);
				break;
		}

		// 연출 체크
		int afatGeneralStarCount = manager.GetAccountData.GetFindCharacterStarCount((int)chracterData.index.Value);

		if( beforGerneralStarCount < afatGeneralStarCount)
		{
			StartCoroutine(StarUpgradeStart());
		}

		// 스타 이펙트가 끝나기 전에 창이 닫혔다면 이펙트만 종료시키고 바로 스타가 추가되게끔 설정.
		GameObject savingPopup = PopupManager.Instance.FindSavePrefab("StoreCover");
		StoreCoverPopup savingPopupCache = savingPopup.GetComponent<StoreCoverPopup>();

		// StarShow is set and the store cover state is redrawn on every call, whether or not the
		// stat changed.
		savingPopupCache.stateMgr.StarShow = true;
		savingPopupCache.stateMgr.Render(Index);


		// 저장.
		DataManager.Instance.SaveToPlayerPrefabs();
	}

	/// <summary>
	/// Waits 3 s, plays the star-up sound and animation, waits 2.33 s, shows the wink for 0.8 s,
	/// and then calls SetStar. The star is therefore added about 6.13 s after the upgrade.
	/// </summary>
	IEnumerator StarUpgradeStart()
	{
		yield return new WaitForSeconds(3);

		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_StarUp", eSoundType.FX);

		starUpgradeAction.StarUpAnimStart();

		yield return new WaitForSeconds(2.33f);

		// Star업 판별해서 등급 오르면 뒤에 판넬로 효과 발생.

		starUpgradeAction.WinkState(true);

		yield return new WaitForSeconds(0.8f);

		starUpgradeAction.WinkState(false);

		// 스타 판별 효과 추가 및 실제 추가
		GameObject savingPopup = PopupManager.Instance.FindSavePrefab("StoreCover");
		StoreCoverPopup savingPopupCache = savingPopup.GetComponent<StoreCoverPopup>();

		savingPopupCache.stateMgr.SetStar(Index);
	}

	// 연료 최대량 증가
	private void FuelUpgrade(UpgradeSlot.MaterialSlot materialSlot)
	{
		// ButtonCheck runs before Purchase. A material shortage returns before the slot animation
		// plays. A jewel shortage returns after the animation plays but before the level changes,
		// so neither jewels nor materials are taken.
		UpgradeInfo info = upgrade[Index].Fuel;
		int dataValue = (int)chracterData.fuel.Value;

		if(ButtonCheck(0, info, dataValue) == false)
		{
			return;
		}
		
		upgradeSlot[0].upgradeSlot.Play();

		if (!Purchase(info, materialSlot, dataValue))
		{
			return;
		}

		// The level rises by exactly one. For example, fuel 3 becomes 4, and "4" is sent under the
		// Fuel key of the event map.
		chracterData.fuel.Value = (uint)(dataValue + 1);

		DataTable.ST_CHARACTER data = DataManager.Instance.GetCharacterUnitData(upgrade[Index].Index);
		Dictionary<string, string> info1 = new Dictionary<string, string>();
		info1["Fuel"] = (dataValue + 1).ToString();
		UmengMgr.SetEventMap(data.Name, info1);



		// Materials are deducted only after Purchase has taken the jewels. The slot is then
		// redrawn with click set to true.
		SetMaterial(materialSlot);
		GuageCheck(0, true);
	}
	
	// 파워 레벨 증가
	private void PowerUpgrade(UpgradeSlot.MaterialSlot materialSlot)
	{
		// Follows the same flow as FuelUpgrade, for slot 1 and the power level.
		UpgradeInfo info = upgrade[Index].Power;
		int dataValue = (int)chracterData.power.Value;

		if(ButtonCheck(1, info, dataValue) == false)
		{
			return;
		}
		upgradeSlot[1].upgradeSlot.Play();

		if(!Purchase(info, materialSlot, dataValue))
		{
			return;
		}

		chracterData.power.Value = (uint)(dataValue + 1);

		DataTable.ST_CHARACTER data = DataManager.Instance.GetCharacterUnitData(upgrade[Index].Index);
		Dictionary<string, string> info1 = new Dictionary<string, string>();
		info1["Power"] = (dataValue + 1).ToString();
		UmengMgr.SetEventMap(data.Name, info1);
		SetMaterial(materialSlot);
		GuageCheck(1, true);
	}

	// 비금속 제작 증가
	private void PropertyUpgrade(UpgradeSlot.MaterialSlot materialSlot)
	{
		// Follows the same flow as FuelUpgrade, for slot 2 and the property level.
		UpgradeInfo info = upgrade[Index].Property;
		int dataValue = (int)chracterData.property.Value;

		if(ButtonCheck(2, info, dataValue) == false)
		{
			return;
		}
		upgradeSlot[2].upgradeSlot.Play();

		if (!Purchase(info, materialSlot, dataValue))
		{
			return;
		}

		chracterData.property.Value = (uint)(dataValue + 1);
		DataTable.ST_CHARACTER data = DataManager.Instance.GetCharacterUnitData(upgrade[Index].Index);
		Dictionary<string, string> info1 = new Dictionary<string, string>();
		info1["Property"] = (dataValue + 1).ToString();
		UmengMgr.SetEventMap(data.Name, info1);
		SetMaterial(materialSlot);

		GuageCheck(2, true);
	}

    private void SetMaterial(UpgradeSlot.MaterialSlot materialSlot)
	{
		var manager = DataManager.Instance;
		var accountInfo = manager.GetAccountData;
		var materialTable = manager.dataTable.st_upgrade_material;

		// Subtracts each slot's count from the account balance of that material row. A count of
		// zero leaves the balance as it was.
		int convert = accountInfo.GetMaterial(materialTable[materialSlot.slot1Index].Index) - materialSlot.slot1Cnt;
		accountInfo.SetMaterial(materialTable[materialSlot.slot1Index].Index, convert);

		convert = accountInfo.GetMaterial(materialTable[materialSlot.slot2Index].Index) - materialSlot.slot2Cnt;
		accountInfo.SetMaterial(materialTable[materialSlot.slot2Index].Index, convert);

        if (onAccountMaterial != null)
        {
            // -1 marks a material that cost nothing, so the callback names only rows actually
            // spent. For example, counts 5 and 0 on rows 1 and 3 give (1, -1).
            int slot1 = -1;
            int slot2 = -1;
            if (materialSlot.slot1Cnt > 0)
            {
                slot1 = materialSlot.slot1Index;
            }
            if (materialSlot.slot2Cnt > 0)
            {
                slot2 = materialSlot.slot2Index;
            }

            onAccountMaterial(slot1, slot2);
        }
	}

	// 결제 확인
	private bool Purchase(UpgradeInfo info, UpgradeSlot.MaterialSlot materialSlot, int dataValue)
	{
		var manager = DataManager.Instance;
		var data = manager.dataTable;

		// The price is info.Price at the current level. With too few jewels, the PropertyShop
		// popup opens and false is returned before anything is spent.
		int jewel = (int)manager.GetAccountData.jewel.Value;
		int price = info.Price[dataValue];

		if (jewel < price)
		{
			PopupManager.Instance.OpenPopup("PropertyShop", 0);
			return false;
		}

		manager.GetAccountData.SaveJewel(-price);
		UmengMgr.Buy("UpgradePilot", 1, price);

		jewel = (int)manager.GetAccountData.jewel.Value;

		MainMenuScene.Instance.upperViewManager.property.SetJewelCoinText();

		// Once paid, the first material's fly animation always starts; the second starts only when
		// its count is above zero.
		StartCoroutine(MoveAnim(selectAnim1, 1, materialSlot.slot1Index, materialSlot));
		selectAnim1.Play();

        if (materialSlot.slot2Cnt > 0)
        {
            StartCoroutine(MoveAnim(selectAnim2, 2, materialSlot.slot2Index, materialSlot));
            selectAnim2.Play();
        }

		// 성공 이펙트
		successAnim.SetTrigger("Start");
		spriteAnim.Play();

		// 업그레이드 성공 사운드
		MainMenuScene.Instance.lobbySound.PlayOneShotAudio("UI_PilotSuccess", eSoundType.FX);

		return true;
	}

	IEnumerator MoveAnim(Animation anim, int slot, int slotIndex, UpgradeSlot.MaterialSlot materialSlot)
	{
		// The icon starts at transMaterial1 for that material row. dir is the offset from the
		// slot's material item to that start, so subtracting dir moves the icon toward the item.
		anim.gameObject.transform.position = transMaterial1[slotIndex].position;

        var manager = DataManager.Instance;
        var dataTable = manager.dataTable;

        Vector3 dir = Vector3.zero;
        Vector3 originLocate = Vector3.zero;


        if (slot == 1)
        {
            this.sprite1.SetSprite(dataTable.st_upgrade_material[slotIndex].Icon);
            originLocate = this.upgradeSlot[materialSlot.Index].material_1.item.gameObject.transform.position;
            dir = anim.gameObject.transform.position - originLocate;
        }
        else
        {
            this.sprite2.SetSprite(dataTable.st_upgrade_material[slotIndex].Icon);
            originLocate = this.upgradeSlot[materialSlot.Index].material_2.item.gameObject.transform.position;
            dir = anim.gameObject.transform.position - originLocate;
        }


		while(true)
		{
			if(anim.gameObject.transform.position.y > originLocate.y)
			{
				break;
			}

			// Each frame removes dir × 2 × smoothDeltaTime, so at 60 fps each step is 1/30 of dir
			// and the trip takes about half a second. The loop ends once the icon's y passes the
			// item's y, and it stops at once if the start is already above the item.
			anim.gameObject.transform.position -= dir * (Time.smoothDeltaTime * 2f);

			yield return 0;
		}
	}
}
