// Stand-in for the analytics SDK's Java class that UmengMgr calls: each event is logged.
using UnityEngine;

namespace Android
{
    public class RalvoriaUmeng
    {
        static void Event(string name, params object[] args) { Debug.Log("Analytics: " + name + " " + string.Join(", ", args)); }

        public void StartLevel(object level) { Event("StartLevel", level); }
        public void FailLevel(object level) { Event("FailLevel", level); }
        public void FinishLevel(object level) { Event("FinishLevel", level); }
        public void Pay(object money, object coin, object source) { Event("Pay", money, coin, source); }
        public void PayItem(object money, object name, object count, object coin, object source) { Event("PayItem", money, name, count, coin, source); }
        public void Buy(object item, object number, object price) { Event("Buy", item, number, price); }
        public void Use(object item, object number, object price) { Event("Use", item, number, price); }
        public void Bonus(object item, object num, object price, object trigger) { Event("Bonus", item, num, price, trigger); }
        public void BonusCoin(object price, object trigger) { Event("BonusCoin", price, trigger); }
        public void SetPlayerLevel(object level) { Event("SetPlayerLevel", level); }
        public void SetEvent(object eventId) { Event("SetEvent", eventId); }
        public void SetEventMap(object eventId, object json) { Event("SetEventMap", eventId, json); }
        public void SetEventValue(object eventId, object json, object value) { Event("SetEventValue", eventId, json, value); }
    }
}
