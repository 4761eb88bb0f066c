/*
 * Posts JSON as the form field "data" inside a coroutine and passes the response text, or null on
 * failure, to a callback. A shared list of pending protocols makes callbacks fire in send order: a
 * request whose response arrives early waits for every earlier request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WWWPostSender
{
	private LinkedList< eGameProtocol > sendQueue = new LinkedList< eGameProtocol >();

	#region delegate
	public delegate void OnRequestCompleted( eGameProtocol eType, string pk );
	#endregion

	#region Constructor & Destructor
	public WWWPostSender()
	{
	}
	#endregion

	public IEnumerator Send( eGameProtocol eType, string url, string json, OnRequestCompleted request )
	{
		Debug.Log( url );
		Debug.Log( eType + ") Send - " + json );
		WWWForm form = new WWWForm();
		form.AddField( "data", json );
		var www = new WWW( url, form );
		LinkedListNode< eGameProtocol > node = sendQueue.AddLast( eType );
		yield return www;

		// E.g. A is sent before B: if B answers first, it waits here until A removes its node.
		while ( sendQueue.First != node )
		{
			yield return 0;
		}
		if ( sendQueue.First.Value != eType )
		{
			Debug.LogError( "  m_sendQueue.Enqueue() != eType " );
		}
		sendQueue.RemoveFirst();


		if ( www.isDone == false || string.IsNullOrEmpty( www.error ) == false )
		{
			Debug.LogError( eType + ") Send Error " + www.error );

			if ( request != null )
				request( eType, null );

			yield break;
		}

		Debug.Log( eType + ") Respone " + www.text );
		if ( request != null )
			request( eType, www.text );
	}
}
