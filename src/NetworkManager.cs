/*
 * Sends JSON POST requests for each protocol and turns the responses into typed packets that go to
 * registered callbacks. Each eGameProtocol member carries a PacketAttribute that gives its URL key
 * and its packet class. Send reads the key and runs a WWWPostSender coroutine that calls back into
 * OnRequest. OnRequest builds the packet through GetPacket and invokes the delegate registered for
 * that protocol. Init must run before Send because it creates the sender. A response whose code is
 * "200" is filled field by field through reflection in SetProperty; any other response
 * deserializes as a plain PK_Base.
 */
using UnityEngine;
using System.Reflection;
using System;
using LitJson;
using System.Collections.Generic;

public class NetworkManager : MonoBehaviour {

    public delegate void OnPacketReceiver(PK_Base packet);

    /// <summary>
    /// Singleton reference, set in Awake and cleared in OnDestroy, so it is null before Awake and
    /// after destruction.
    /// </summary>
    private static NetworkManager mInstance;
    /// <summary>
    /// One multicast delegate per protocol: AddPacketReceiver combines handlers into it and
    /// RemovePacketReceiver subtracts them.
    /// </summary>
    private Dictionary<eGameProtocol, OnPacketReceiver> dicRecevier =  new Dictionary<eGameProtocol,OnPacketReceiver>();

    private WWWPostSender sender;

    readonly string sucessCode = "200";
    
    public static NetworkManager Instance { get { return mInstance; } }

    void Awake()
    {
        mInstance = this;
    }

    void OnDestroy()
    {
        mInstance = null;
    }

    public void Init()
    {
        sender = new WWWPostSender();
    }
    
    public void Send(eGameProtocol type, Dictionary<string, object> param, string adress)
    {
        Send(type, JsonMapper.ToJson(param), adress);
    }
    
    public void Send(eGameProtocol type, string json, string adress)
    {
        //루트 경로 빼고 사용하자..
        FieldInfo info = typeof(eGameProtocol).GetField(type.ToString());
        // The enum member's first custom attribute must be a PacketAttribute, because it is cast
        // directly without a type check.
        Attribute[] atts = Attribute.GetCustomAttributes(info, true);
        string httpKey = ((PacketAttribute)atts[0]).GetHttpKey();

        // The URL is the address, a slash and the key, so address "A" with key "k" gives "A/k";
        // OnRequest is the completion callback.
        StartCoroutine(sender.Send(type, adress +'/' + httpKey , json, this.OnRequest));
    }
    
    
    public void OnRequest(eGameProtocol protocal, string json)
    {
        PK_Base pk = null;

        //인터넷 안툴때 null return

        if (!string.IsNullOrEmpty(json))
        {
            pk = GetPacket(protocal, json);
        }


        // Both checks are needed, because subtracting the last handler leaves the key in the
        // dictionary with a null delegate.
        if (dicRecevier.ContainsKey(protocal) && dicRecevier[protocal] != null)
            dicRecevier[protocal](pk);
    }

  
    public PK_Base GetPacket(eGameProtocol protocal, string json)
    {
        PK_Base pk = null;
        JsonData jData = JsonMapper.ToObject(json);

        // The response's code field is compared as text against "200".
        if (jData["code"].ToString() == sucessCode)
        {
            FieldInfo info = typeof(eGameProtocol).GetField(protocal.ToString());
            Attribute[] atts = Attribute.GetCustomAttributes(info, true);

            Type classType = ((PacketAttribute)atts[0]).GetClassType();

            pk = Activator.CreateInstance(classType) as PK_Base;
            SetProperty(pk, classType, jData);
        }
        else
        {
            // A non-success body deserializes only into the base packet type, so the receivers'
            // casts to derived packets give null.
            pk = JsonMapper.ToObject<PK_Base>(json);
        }

        return pk;
    }

    public void SetProperty(object obj, Type type, JsonData jData)
    {
        // Only public instance fields are filled, and fields whose names are not keys in the JSON
        // keep their current values.
        FieldInfo[] infoArray = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

        for (int i = 0; i < infoArray.Length; ++i)
        {
            if (!jData.Keys.Contains(infoArray[i].Name))
                continue;

            // JSON values of any other kind, such as booleans or longs, match none of these
            // branches and leave the field unchanged.
            if (jData[ infoArray[i].Name ].IsInt)
            {
                infoArray[i].SetValue(obj, Convert.ToInt32(jData[infoArray[i].Name].ToString()));
            }
            else if (jData[infoArray[i].Name].IsString)
            {
                infoArray[i].SetValue(obj, jData[infoArray[i].Name].ToString());
            }
            else if (jData[infoArray[i].Name].IsDouble)
            {
                infoArray[i].SetValue(obj, Convert.ToDouble(jData[infoArray[i].Name].ToString()));
            }
            else if (jData[infoArray[i].Name].IsObject)
            {
                // The nested field type needs a parameterless constructor; the new object is
                // filled recursively and then assigned.
                object subObj = Activator.CreateInstance(infoArray[i].FieldType);
                SetProperty(subObj, infoArray[i].FieldType, jData[infoArray[i].Name]);
                infoArray[i].SetValue(obj, subObj);
            }
            else if (jData[infoArray[i].Name].IsArray)
            {
                int count = jData[infoArray[i].Name].Count;
                // The field must be declared as an array so that GetElementType returns the
                // element type used for the new array.
                Array arrayData = Array.CreateInstance(infoArray[i].FieldType.GetElementType(), jData[infoArray[i].Name].Count);

                for (int j = 0; j < count; ++j)
                {
                    if (jData[infoArray[i].Name][j].IsInt)
                    {
                        arrayData.SetValue(Convert.ToInt32(jData[infoArray[i].Name][j].ToString()), j);
                    }
                    else if (jData[infoArray[i].Name][j].IsString)
                    {
                        arrayData.SetValue(jData[infoArray[i].Name][j].ToString(), j);
                    }
                    else if (jData[infoArray[i].Name][j].IsDouble)
                    {
                        arrayData.SetValue(Convert.ToDouble(jData[infoArray[i].Name][j].ToString()), j);
                    }
                    else
                    {
                        // An element that is not an int, string or double is treated as an object
                        // of the element type and filled recursively.
                        object subObj = Activator.CreateInstance(infoArray[i].FieldType.GetElementType());
                        SetProperty(subObj, infoArray[i].FieldType.GetElementType(), jData[infoArray[i].Name][j]);
                        arrayData.SetValue(subObj, j);
                    }
                }
                infoArray[i].SetValue(obj, arrayData);
            }
        }        
    }

    /// <summary>
    /// Only Success gets custom text; every other code returns its enum member name.
    /// </summary>
    public static string ErrorMessage(eProtocolErrorCode code)
    {
        switch (code)
        {
            case eProtocolErrorCode.Success:
                return "Success";
        }

        return code.ToString();
    }

    public void AddPacketReceiver(eGameProtocol type, OnPacketReceiver receiver)
    {
        // The first registration stores the delegate, and later ones combine with it, so all
        // handlers run in the order they were added.
        if (!dicRecevier.ContainsKey(type))
            dicRecevier[type] = receiver;
        else
            dicRecevier[type] += receiver;
    }

    public void RemovePacketReceiver(eGameProtocol type, OnPacketReceiver receiver)
    {
        if (dicRecevier.ContainsKey(type))
            dicRecevier[type] -= receiver;
    }
}
