/*
 * Builds a vertical menu of buttons from a Resources prefab, each item placed 28 pixels further
 * below screenPosition than the one before, and tears all of them down when Update sees a left or
 * right mouse button released.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class DynamicContextMenu : MonoBehaviour {
	
	public Vector3 screenPosition;
	public GameObject root;
	
	List<GameObject> menuItems = new List<GameObject>();
	int spacing = 28;

	public void AddMenuItem (String text, Action callback) {
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Dialogs/MenuItem"));
		obj.transform.parent = root.transform;

		menuItems.Add(obj);
		obj.transform.position = new Vector3(screenPosition.x, screenPosition.y - (menuItems.Count * spacing), screenPosition.z);

		Button buttonComponent = obj.GetComponent<Button>();
		// The listener plays the click sound before running the caller's callback; Close removes
		// it again before destroying the item.
		buttonComponent.onClick.AddListener(() => { AudioPlayer.PlaySound("ui/button/click"); callback(); } );

		Text textComponent = obj.GetComponentInChildren<Text>();
		textComponent.text = text;
	}
	
	public void Close()
	{
		foreach (GameObject obj in menuItems) 
		{
			Button buttonComponent = obj.GetComponent<Button>();
			buttonComponent.onClick.RemoveAllListeners();
			GameObject.Destroy(obj);
		}
		menuItems.Clear();
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
		{
			Close();
		}
	}
}
