/*
 * Fills a character detail panel from the character table and drives a preview of that character.
 * Init caches the unit managers and wires the compare button. Render writes the texts, compares
 * fuel and power with the account's main or sub pilot, rebuilds the preview and starts the upgrade
 * animation. compareGame picks which pilot the numbers are compared with, and CompareBtn flips it
 * and renders the stored row again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterInfoManager : MonoBehaviour {
	private UnitManager unitManager;
	private UnitControlManager unitControlManager;
	public PropertyButton propertyButton;
	public GameObject parent;
	public tk2dTextMesh characterName;
	public tk2dSprite propertySprite;
	public tk2dTextMesh title;
	public tk2dTextMesh contentText;
	public tk2dTextMesh mainHpText;
	public tk2dTextMesh mainPwText;
	public PackageGoods packageGoods;
	private bool compareGame = false;
	private int index;

	/// <summary>
	/// Render needs unitControlManager, which is only set here when MainMenuScene.Instance exists.
	/// A manager that is already cached is kept.
	/// </summary>
	public void Init(int index) {
		if(MainMenuScene.Instance != null) {
			if(this.unitManager == null) {
				unitManager = MainMenuScene.Instance.unitManager;
			}
			if(this.unitControlManager == null) {
				unitControlManager = MainMenuScene.Instance.unitControlManager;
			}
		}
		propertyButton.Init(index, CompareBtn, ref compareGame);
	}

	/// <summary>
	/// index is a row position in st_character, not a character id. The projectile depths are set
	/// after SetPreView so that they reach the character it selected last.
	/// </summary>
	public void Render(int index) {
		SetOther(index);
		SetPreView(index);
		unitControlManager.PreViewCharacter.MainWeapon.SetProjectileDepth(parent.transform.localPosition.z - 35f);
		unitControlManager.PreViewCharacter.SubWeaponSetAttact(true);
		for(int i = 0; i < unitControlManager.PreViewCharacter.SubWeapon.Length; i++) {
			unitControlManager.PreViewCharacter.SubWeapon[i].SetProjectileDepth(parent.transform.localPosition.z - 35f);
		}
		unitControlManager.PreViewCharacter.ShowFXStarWing(false);
	}

	private void SetOther(int index) {
		DataManager data = DataManager.Instance;
		DataTable st = data.dataTable;

		characterName.text = data.GetString(st.st_character[index].CharacterName);		
		title.text = "<" + data.GetString("ST_CHARACTERS_SHOP_000011") + ">";
		contentText.text = data.GetString(st.st_character[index].Description);
		propertySprite.SetSprite(st.st_character[index].PropertyName);
		ComparePilot(index);
	}

	/// <summary>
	/// Row positions found in st_character are used to index st_upgrade_pilot, so both tables are
	/// expected to share row order. When the compared pilot's id is absent, the character is
	/// compared with itself and both differences come out as zero.
	/// </summary>
	private void ComparePilot(int index) {
		DataManager data = DataManager.Instance;
		DataTable st = data.dataTable;
		int mainIndex = (int)data.GetAccountData.mainCharacterIndex.Value;
		int subIndex = (int)data.GetAccountData.subCharacterIndex.Value;
		int mainRow = -1;
		int subRow = -1;
		for(int i = 0; i < st.st_character.Count; i++) {
			// Each row is tested against both ids; an id that is not found leaves its row at -1.
			if(mainIndex == st.st_character[i].Index) {
				mainRow = i;
			}
			if(subIndex == st.st_character[i].Index) {
				subRow = i;
			}
		}

		int compareCharIndex = 0;
		if(compareGame) {
			compareCharIndex = mainRow;
		}
		else {
			compareCharIndex = subRow;
		}
		if(compareCharIndex < 0) {
			compareCharIndex = index;
		}

		this.index = index;

		// Example: this pilot's Fuel.UI[0] is 120 and the compared pilot's is 100, so total is 20
		// and the text shows 120 with 20 and an up arrow.
		int thisTotal = st.st_upgrade_pilot[index].Fuel.UI[0];
		int mainTotal = st.st_upgrade_pilot[compareCharIndex].Fuel.UI[0];
		int total = thisTotal - mainTotal;
		HpPW(mainHpText, "ST_PIOLOT_UPGRADE_000012", thisTotal, total);	

		thisTotal = st.st_upgrade_pilot[index].Power.UI[0];
		mainTotal = st.st_upgrade_pilot[compareCharIndex].Power.UI[0];
		total =thisTotal - mainTotal;
		HpPW(mainPwText, "ST_PIOLOT_UPGRADE_000013", thisTotal, total);	
	}

	/// <summary>
	/// shownValue is the shown value and difference the difference; only the difference's sign picks
	/// the colour and arrow.
	/// </summary>
	private void HpPW(tk2dTextMesh textMesh, string labelKey, int shownValue, int difference) {
		// A zero difference is shown as (0) with no colour code or arrow. The other two branches
		// insert an inline colour code before the bracket.
		if(difference == 0) {
			textMesh.text = 
				DataManager.Instance.GetString(labelKey) + 
				" : " +
				shownValue.ToString() +
				" (" +
				Mathf.Abs(difference) +
				")";			
		}
		else if(difference > 0) {
			textMesh.text = DataManager.Instance.GetString(labelKey) + 
							" : " + 
							shownValue.ToString() + 
							"^cff0f (" + 							
							Mathf.Abs(difference) +
							"▲)";
		}
		else {
			textMesh.text = DataManager.Instance.GetString(labelKey) + 
							" : " + 
							shownValue.ToString() + 
							"^cf00f (" + 							
							Mathf.Abs(difference) +
							"▼)";
		}
	}

	/// <summary>
	/// 설명 패널이 꺼질 때 기존에 사용하던 프로젝타일을 비활성화
	/// </summary>
	public void ReleaseProjectile() {		
		foreach(Projectile projectile in unitControlManager.ProjectileList) {
			if(projectile.gameObject.activeSelf) {
				projectile.ForceDie();				
			}
		}		
	}

	/// <summary>
	/// Every character in the table is loaded into the preview once, moved under the parent's
	/// parent at the parent's position and scale, and hidden. The target is then selected again at
	/// the end. Restarting the coroutine by name keeps only one upgrade sequence running.
	/// </summary>
	private void SetPreView(int index) {		
		DataTable st = DataManager.Instance.dataTable;
		int count = st.st_character.Count;
		for(int i = 0; i < count; i++) {
			unitControlManager.SetPreViewCharacter(st.st_character[i].Index);
			unitControlManager.PreViewCharacter.transform.parent =parent.transform.parent;
			unitControlManager.PreViewCharacter.transform.position = parent.transform.position;
			unitControlManager.PreViewCharacter.transform.localScale = parent.transform.localScale;
			unitControlManager.PreViewCharacter.ShowFXStarWing(false);							
			unitControlManager.PreViewCharacter.gameObject.SetActive(false);
		}
		ReleaseProjectile();
		int targetIndex = st.st_character[index].Index;
		unitControlManager.SetPreViewCharacter(targetIndex);
		StopCoroutine("CharacterUpgrade");
		StartCoroutine("CharacterUpgrade");
	}

	/// <summary>
	/// Steps the preview from level 1 up to MaxLevel at one level per second, then waits 2.1
	/// seconds and drops back to level 1 once. With MaxLevel 3, the levels change at 0, 1 and 2
	/// seconds and reset at 4.1 seconds.
	/// </summary>
	IEnumerator CharacterUpgrade() {
		int upgradeLevel = 1;
		unitControlManager.PreViewCharacterUpgrade(upgradeLevel);
		while(upgradeLevel < DataManager.Instance.GetConstantValue().MaxLevel) {
			upgradeLevel += 1;
			yield return new WaitForSeconds(1.0f);
			unitControlManager.PreViewCharacterUpgrade(upgradeLevel);
		}
		yield return new WaitForSeconds(2.1f);
		upgradeLevel = 1;
		unitControlManager.PreViewCharacterUpgrade(upgradeLevel);
	}

	/// <summary>
	/// Uses the index stored by ComparePilot, so it refreshes the character that was rendered last.
	/// </summary>
	private void CompareBtn() {
		compareGame = !compareGame;
		Render(index);		
	}

}
