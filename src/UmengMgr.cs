using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a static wrapper around the Android analytics class. The static constructor builds that
/// class on first use of any member.
/// </summary>
public class UmengMgr {

  /// <summary>
  /// The integer values, not the names, are what cross to the native side, so renumbering or
  /// reusing a value changes the reported channel.
  /// </summary>
  public enum PaySource : int {
    AppStore = 1,
    支付宝 = 2,
    网银 = 3,
    财付通 = 4,
    移动 = 5,
    联通 = 6,
    电信 = 7,
    Paypal = 8,
    Source9 = 9,
    Source10 = 10,
    Source11 = 11,
    Source12 = 12,
    Source13 = 13,
    Source14 =14,
    Source15 =15,
    Source16 =16,
    Source17 =17,
    Source18 =18,
    Source19 =19,
    Source20 =20
  }

  public static AndroidJavaClass instance_umeng;

  static UmengMgr() {
    // Every wrapper call except Init goes through this class, so its name must match the Java
    // class shipped in the build.
    instance_umeng = new AndroidJavaClass("com.torrevik.qshooting.RalvoriaUmeng");
  }

  //初始化Umeng
  public static void Init() {
    // Init goes through AndroidUtil rather than through this class's CallStatic.
    AndroidUtil.CallStatic("Umeng_Init");
  }

  /// <summary>  
  /// 关卡统计  
  /// </summary>  
  /// <param name="level">用户进入的关卡名称, 关卡名不能为空或者null</param>  
  public static void StartLevel(string level) {
    CallStatic("StartLevel", level);
  }

  /// <summary>  
  /// 关卡统计  
  /// </summary>  
  /// <param name="level">用户进入的关卡名称, 关卡名不能为空或者null</param>  
  public static void FailLevel(string level) {
    CallStatic("FailLevel", level);
  }

  /// <summary>  
  /// 关卡统计  
  /// </summary>  
  /// <param name="level">用户进入的关卡名称, 关卡名不能为空或者null</param>  
  public static void FinishLevel(string level) {
    CallStatic("FinishLevel", level);
  }

  /// <summary>  
  /// 充值时调用  
  /// </summary>  
  /// <param name="money">用户充值金额</param>  
  /// <param name="coin">该充值金额可以兑换的游戏币数量</param>  
  /// <param name="source">充值渠道</param>  
  public static void Pay(double money, double coin, PaySource source) {
    // The channel is cast to int, while money and coin stay doubles. These types have to match the
    // Java method's parameters.
    CallStatic("Pay", money, coin, (int)source);
  }


  /// <summary>  
  /// 购买道具时调用  
  /// </summary>  
  /// <param name="money">购买道具消费金额</param>  
  /// <param name="name">道具名称, SDK定义为String类型</param>  
  /// <param name="count">购买道具数量, SDK定义为int类型</param>  
  /// <param name="coin">购买道具消费游戏币数量</param>  
  /// <param name="source">支付渠道</param>  
  public static void PayItem(double money, string name, int count, double coin, PaySource source) {
    CallStatic("PayItem", money, name, count, coin, (int)source);
  }

  /// <summary>  
  /// 购买道具时调用  
  /// </summary>  
  /// <param name="item">道具名称</param>  
  /// <param name="number">道具数量</param>  
  /// <param name="price">道具消费的游戏币总量</param>  
  public static void Buy(string item, int number, double price) {
    CallStatic("Buy", item, number, price);
  }

  /// <summary>  
  /// 使用道具时调用  
  /// </summary>  
  /// <param name="item">道具名称</param>  
  /// <param name="number">道具数量</param>  
  /// <param name="price">道具消费的游戏币总量</param>  
  public static void Use(string item, int number, double price) {
    CallStatic("Use", item, number, price);
  }


  /// <summary>  
  /// 用户赠送道具的时候调用 
  /// </summary>  
  /// <param name="item">获赠道具名称</param>  
  /// <param name="num">获赠道具数量</param>  
  /// <param name="price">道具消费的游戏币总价</param> 
  /// <param name="trigger">游戏中触发方式，如等级奖励，免费获赠,vip等级奖励等等</param>  
  public static void Bonus(string item, int num, double price, int trigger) {
    CallStatic("Bonus",item, num, price, trigger);
  }

  /// <summary>  
  /// 用户赠送游戏币的时候调用
  /// </summary>  
  /// <param name="price">获颁游戏币总价</param> 
  /// <param name="trigger">游戏中触发方式，如等级奖励，免费获赠,vip等级奖励等等</param>  
  public static void BonusCoin(double price, int trigger) {
    CallStatic("BonusCoin", price, trigger);
  }
 

  /// <summary>
  /// 设置玩家等级，玩家等级影响玩家属性效果，用于游戏运营分析使用
  /// </summary>
  /// <param name="level"> 玩家等级   </param>
  public static void SetPlayerLevel(int level)
  {
    CallStatic("SetPlayerLevel",  level);
  }

 
  /// <summary>
  /// 自定义事件统计 ，如用户点击某某按钮就是一个自定义事件，在友盟服务器后台会统计每个自定义事件的次数，关键字是eventID,比如 mclickButton,网站后台会显示统计次数。
  /// </summary>
  /// <param name="eventID"> 友盟网站后台添加的事件id关键字 </param>
  public static void SetEvent(string eventID) {
    CallStatic("SetEvent", eventID);
  }

  /// <summary>
  /// 自定义事件统计，如用户点击某某按钮就是一个自定义事件，在友盟服务器后台会统计每个自定义事件的次数，
  /// 还可以统计事件属性字段，输入数据要求是字符串键值对，比如Dictionary<string, string> keyValueMap = new Dictionary<string, string>();
  ///  keyValueMap.Add(key, value);
  ///  string jsonParms = JsonMapper.ToJson(keyValueMap);
  /// </summary>
  /// <param name="eventID"> 友盟网站后台添加的事件id关键字 </param>
  /// <param name="map"> 键值对封装的json格式，不支持map嵌套map </param>
  public static void SetEventMap(string eventID, Dictionary<string,string> map) {
     // The dictionary crosses as a single JSON string of flat string pairs rather than as a map
     // object.
     string jsonParms = LitJson.JsonMapper.ToJson(map);
     CallStatic("SetEventMap", eventID, jsonParms); 
  }

  /// <summary>
  /// 自定义事件统计 ，输入数据要求是字符串键值对，比如
  /// ** 键值对输入比如map.put("attribute_uname","xiaoming"); map.put("attribute_level","Vip");
  /// Dictionary<string, string> keyValueMap = new Dictionary<string, string>();
  ///  keyValueMap.Add(key, value);
  ///  string jsonParms = JsonMapper.ToJson(keyValueMap);
  /// ** 最终传入参数是jsonParms
  /// </summary>
  /// <param name="eventID"> 友盟网站后台添加的事件id关键字 </param>
  /// <param name="map"> 键值对封装的json格式，不支持map嵌套map </param>
  /// <param name="value"> 计算事件发生的总值，比如游戏点击事件次数，值加一。</param>
  public static void SetEventValue(string eventID, Dictionary<string, string>map, int value ) {
    string jsonParms = LitJson.JsonMapper.ToJson(map);
    CallStatic("SetEventValue", eventID, jsonParms, value);
  }

  /// <summary>
  /// Arguments are passed in the given order, and their C# types (string, int, double) decide which
  /// Java method signature is looked up. A changed parameter type here needs the same change on the
  /// Java side.
  /// </summary>
  public static void CallStatic(string method, params object[] arg) {
    instance_umeng.CallStatic(method, arg);
  }

}
