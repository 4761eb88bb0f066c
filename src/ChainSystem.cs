using UnityEngine;

public class ChainSystem
{
	private int chainStep = 0;
	private UnitControlManager unitControlManager = null;
	private ChainUI chainUI = null;

	private DataManager dataManager = null;

	//property
	public int CurrentChainStep
	{
		get { return chainStep; }
		set { chainStep = value; }
	}
	public ChainUI ChainUIObj
	{
		get { return chainUI; }
	}

	//Init
	public void Init()
	{
		unitControlManager = UnitControlManager.Instance;
		dataManager = DataManager.Instance;
		chainStep = 0;
		//set chainUI
		if(unitControlManager != null)
		{
			chainUI = UnitControlManager.Instance.chainUI;
		}
		//스킬카운트 셋팅
		if(dataManager != null)
		{
			// A saved value of zero falls through to the default of one below.
			chainStep = (int)dataManager.GetAccountData.skillCount.Value;
		}
		//1보다 작으면 디폴트 1
		if(chainStep <= 0)
			chainStep = 1;
	}

	//체인 게이지 증가
	//이 함수는 엘린젤이라는 유닛 공격스킬에 의해서 1 이상 #증가할 수 있음.
	public void IncreaseChain(int incerase)
	{

		// There is no upper cap, and the result is saved only on the next decrease or purchase.
		chainStep = chainStep + incerase;
	}

	//체인 게이지 감소
	public void DecreaseChainStep()
	{

		if ( chainStep > 0 )
			chainStep--;

		// This covers a count that was already zero, so the buy button is still shown when no uses
		// are left.
		if(chainStep <= 0)
		{
			chainStep = 0;
			
			//아이템 구매버튼 활성화

			SetSkillBuyBtn();
		}

		//스킬 카운트 감소 시 데이터 매니저에 저장
		if(dataManager != null)
		{
			// The cast to uint is safe because the lines above clamp chainStep to zero or more.
			// Saving right after each use keeps the stored count in step with play.
			dataManager.GetAccountData.skillCount.Value = (uint)chainStep;
			dataManager.SaveToPlayerPrefabs();
		}
	}
	//스킬 게이지 채우기 - 구매
	public void ResetChainGage()
	{
		//스킬 카운트 3으로 초기화
		chainStep = 3;
		//스킬 카운트 초기화 시 데이터 매니저에 저장
		if(dataManager != null)
		{
			// A purchase always sets the count to three and does not add to what remains.
			dataManager.GetAccountData.skillCount.Value = (uint)chainStep;
			dataManager.SaveToPlayerPrefabs();
		}
	}
	//스킬충전 버튼 활성화(다른여관 등 로비로 이동 시 스킬충전버튼과 스킬발동 버튼이 모두 비활성화 되기 때문에 스킬 충전버튼을 다시 활성화해줌 - 2014_05_08추가
	private void SetSkillBuyBtn()
	{
		//chainUI 체크
		if(chainUI == null)
			return;
		
		//구매버튼 활성화
		chainUI.SetSkillBuyBtn(true);
	}
}
