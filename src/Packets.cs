/*
 * Defines the attribute that ties each protocol enum member to its response class and URL key,
 * along with the packet classes that NetworkManager instantiates and fills through reflection.
 */
using System;



[AttributeUsage(AttributeTargets.Field)]
public class PacketAttribute : Attribute
{
    readonly string httpKey;
    readonly Type type;

    public PacketAttribute(Type t, string key)
    {
        type = t;
        httpKey = key;
    }

    public Type GetClassType()
    {
        return type;
    }

    public string GetHttpKey()
    {
        return httpKey;
    }
}


#region 계정 생성

public class PK_CreateAccount : PK_Base
{
    public string account_id;
}

#endregion

#region 유저 생성

public class PK_CreateUsers : PK_Base
{
   
}


#endregion
