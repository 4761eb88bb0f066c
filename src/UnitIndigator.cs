/*
 * Lays out a row of indicator dots as toggle buttons in a tk2d toggle group, placed at one of
 * several anchors chosen by INDI. Render strips earlier clones, moves to the anchor, clones the
 * template button and re-registers every toggle child with the group. One frame later it
 * highlights the requested dot, and SetActiveBtns does the same highlight at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class UnitIndigator : MonoBehaviour 
{
	public enum INDI
	{
		CHARACTER,
		PARTS,
		STORECOVER,
	}
		
	public List<Transform> indigatorList;
	public tk2dUIToggleButtonGroup toggleGroup;
	
	public GameObject button;
	readonly float dotSpacing = 26.6f;
	readonly float rowShift = 7.98f;
	
	/// <summary>
	/// Rebuilds the dots: keeps the template button, clones cnt - 1 more spaced dotSpacing apart, shifts
	/// the whole row left by rowShift per clone to keep it centred, then marks index on the next frame.
	/// </summary>
	public void Render(int index, int cnt, INDI indi)
	{
		SetTransform(indi);
		
		// For cnt 3, two clones sit at +26.6 and +53.2 from the template and the row moves 15.96
		// to the left; cnt 0 or 1 leaves only the template.
		for(int i = 0; i < cnt - 1; i++)
		{
			transform.localPosition = new Vector3(transform.localPosition.x - rowShift, transform.localPosition.y, transform.localPosition.z);
			GameObject go = (GameObject)Instantiate(button);
			go.transform.parent = button.transform.parent;
			go.transform.localScale = button.transform.localScale;
			go.transform.localPosition = new Vector3(button.transform.localPosition.x + (i + 1) * dotSpacing, 
				button.transform.localPosition.y, button.transform.localPosition.z);
		}
		
		tk2dUIToggleButton[] tks = this.GetComponentsInChildren<tk2dUIToggleButton>();
		toggleGroup.AddNewToggleButtons(tks);
		StartCoroutine(EventSetActiveBtns(index));
	}
	
	void SetTransform(INDI indi)
	{
		// DestroyImmediate makes childCount drop inside the loop, which lets it end; only the
		// first child survives.
		while(toggleGroup.transform.childCount > 1)
		{
			DestroyImmediate(toggleGroup.transform.GetChild(1).gameObject);
		}
		
		transform.localPosition = Vector3.zero;
		
		transform.position = indigatorList[(int)indi].position;
	}
	
	void ToggleButton(int index)
	{
		for(int i = 0; i < toggleGroup.ToggleBtns.Length; i++)
		{
			toggleGroup.ToggleBtns[i].onStateGO.SetActive(false);
			toggleGroup.ToggleBtns[i].offStateGO.SetActive(true);
		}
		
		// Every dot is switched to its off look first, and an index outside ToggleBtns throws.
		toggleGroup.ToggleBtns[index].onStateGO.SetActive(true);
	}
	
	public IEnumerator EventSetActiveBtns(int index)
	{
		yield return 0;
		ToggleButton(index);
	}
	
	public void SetActiveBtns(int index)
	{
		ToggleButton(index);
	}
	
	public void RemoveIndigator()
	{
		// Drops the last anchor, and an empty list throws.
		int cnt = indigatorList.Count - 1;
		indigatorList.Remove(indigatorList[cnt]);
	}
}
