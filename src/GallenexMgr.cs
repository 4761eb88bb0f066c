/*
 * Bridges the game to a static Android Java class for payments, game exit, channel name and music
 * state, and exposes itself through a static Instance that is set in Awake and cleared in
 * OnDestroy. A payment request stores the charge amount and a result callback, then calls into
 * Java. The outcome arrives later as a JSON string in OnSuccess or OnFail. Both parse it into
 * RESULT and pass two of its fields to the stored callback, and a success also adds the stored
 * amount to the account's purchase total. GetErrorMessage turns numeric result codes into display
 * text.
 */
using UnityEngine;

public class GallenexMgr : MonoBehaviour
{
  void Awake()
  {
    Instance = this;
    // Most other methods call through this handle without a null check, so they need Awake to have
    // run first.
    instance_gallenex = new AndroidJavaClass("com.torrevik.qshooting.RalvoriaGallenex"); 

  }
 
  void OnDestroy()
  {
    Instance = null;
  }

  public bool IsInitialize()
  {
    return instance_gallenex.CallStatic<bool>("IsInit");
  }

  public void Gallenex_Pay_Console(string propId  // 道具 Id（使用Gallenex 充值中心编码  按照显示页面充值项 顺序排序）
    , string chargeCash    // 需要充值金额，单值要转换为整数 值为 分  如 6.00 转换后 为 600
    , string currencyType  // 货币类型，如 人民币 传入 1;  美元 传入 2 如果传入空或其他值，默认为人民币
    , string propName      // 显示在充值界面的道具名称
    , string propCount     // 需要充值的道具数量
    , string propDes       // 道具描述，显示在充值框内
    , string ExtendParams  // 扩展参数，传入的数组集  如：ExtendParams：商户送给玩家游戏币数量=600
    , OnReceiverHandler reciver
    )
  {
    // Parsing happens before the Java call, so a string that is not a plain non-negative integer,
    // such as "6.00", throws and no payment request is sent; "600" is stored as 600.
    m_chrangeCash = System.Convert.ToUInt32(chargeCash);
    // Only one request is tracked: a second call before its result arrives replaces both the
    // stored amount and the callback.
    m_funcReceiver = reciver;
    CallStatic("Gallenex_Pay_Console", propId  
      , chargeCash
      , currencyType    
      , propName      
      , propCount    
      , propDes     
      , ExtendParams);
  }

  public void OnExit()
  {
    instance_gallenex.CallStatic("ExitGame");
  }

  public string GetChannelName()
  {
    string result = instance_gallenex.CallStatic<string>("getChannelName");
    return result;
  }

  public bool GetMusicState()
  {
    if (instance_gallenex == null)
    {
      // Without the bridge, music is reported as on.
      return true;
    }
    return instance_gallenex.CallStatic<bool>("Gallenex_GetMusicState");
  }

  private void CallStatic(string method, params object[] arg)
  {
    if (instance_gallenex != null)
    {
      instance_gallenex.CallStatic(method, arg);
    }
    else
    {
      // When the bridge is missing the call is only logged, so the stored callback never receives
      // a result for it.
      Debug.LogError("instance_gallenex == null");
    }
  }

  public void OnFail(string json)
  {
    RESULT result = LitJson.JsonMapper.ToObject<RESULT>(json);
    if (m_funcReceiver != null)
    {
      m_funcReceiver(false, result.b, result.c);
    }
  }

  public void OnSuccess(string json)
  {
    RESULT result = LitJson.JsonMapper.ToObject<RESULT>(json);
    // Adds the amount of the latest request, e.g. 600 after a "600" request, whatever the JSON
    // contains.
    DataManager.Instance.GetAccountData.myPurchase.Value += m_chrangeCash;
    if (m_funcReceiver != null)
    {
      m_funcReceiver(true, result.b, result.c);
    }
  }

  private class RESULT
  {
    public int iq;
    public string b;
    public string c;
  }

  public delegate void OnReceiverHandler(bool success, string ssid, string pbid);

  /// <summary>
  /// Codes not listed in the switch fall to the default message.
  /// </summary>
  public string GetErrorMessage(int code) {
    switch (code) {
      case 10:
        return "등록 오류 있음, 오류 불확정";
      case 11:
        return "등록 취소";
      case 12:
        return "등록데이터 오류 있음, 아이디 혹은 비밀번호가 블랭크 임.";
      case 13:
        return "등록 검증 실패";
      case 14:
        return "등록 검증 파라미터 오류 있음";
      case 15:
        return "시스템 사용자이름 취득 오류 있음";
      case 16:
        return "스탠드 얼론 등록 실패";
      case 20:
        return "등록 실패, 오류 불확정";
      case 21:
        return "등록 실패, 검증 오류 있음";
      case 22:
        return "등록데이터 오류 있음, 아이디 혹은 비밀번호가 블랭크 임.";
      case 30:
        return "비밀번호 수정 오류 있음";
      case 31:
        return "비밀번호 수정 오류 있음, 사용자 ID 혹은비밀번호가null이거나포맷오류있음.";
      case 32:
        return "비밀번호 수정 오류 있음, 파라미터 오류 있음.";
      case 33:
        return "비밀번호 되찾기 오류 있음, 파라미터 오류 있음.";
      case 40:
        return "사용자정보 바인딩 오류 있음";
      case 41:
        return "사용자정보 바인딩 오류 있음, 검증 오류 있음";
      case 42:
        return "사용자정보 바인딩 오류 있음, 파라미터 오류 있음";
      case 43:
        return "인터페이스가 필요한 파라미터 전달이 블랭크 이거나 혹은 포맷이 불정확.";
      case 100:
        return "지불 유관 파라미터 오류 있음";
      case 101:
        return "지불 성공";
      case 102:
        return "지불 실패";
      case 103:
        return "지불 취소";
      case 104:
        return "주문 성공";
      case 105:
        return "주문 실패";
      case 106:
        return "지불협약 분석 실패";
      case 107:
        return "현재 지불방식 사용할 수 없음";
      case -2:
        return "SDK네트워크URL오류있음";
      case -3:
        return "제3자 등록 검증 리턴 실패";
      case -4:
        return "지불 실패, 오류 불확정";
      case -5:
        return "인터넷 없음";
      case 0:
        return "초기화 실패";
      case 300:
        return "홈페이지 지불webview페이지 오류 있음";
      default:
        return "오류 불확정";
    }
  }

  private OnReceiverHandler m_funcReceiver;

  public AndroidJavaClass instance_gallenex;

  uint m_chrangeCash;

  private static GallenexMgr mInstance;

  public static GallenexMgr Instance
  {
    get
    {
      return mInstance;
    }
    set
    {
      mInstance = value;
    }
  }
}
