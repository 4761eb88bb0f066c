/*
 * Wraps one Java class handle, created once in the static constructor, and forwards static and
 * instance-style calls with any arguments to it through Unity's Android bridge.
 */
using UnityEngine;

public class AndroidUtil
{
	public static AndroidJavaObject instance_unityPlayer;

	static AndroidUtil()
	{
		instance_unityPlayer = new AndroidJavaClass("com.torrevik.qshooting.UnityPlayerNativeActivity");
	}

	public static void CallStatic(string method, params object[] arg)
	{
		instance_unityPlayer.CallStatic(method, arg);
	}

	public static T CallStatic<T>(string method, params object[] arg)
	{
		return instance_unityPlayer.CallStatic<T>(method, arg);
	}

	public static T Call<T>(string method, params object[] arg)
	{
		return instance_unityPlayer.Call<T>(method, arg);
	}
}
