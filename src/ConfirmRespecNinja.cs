/*
 * A respec confirmation popup: each button runs its assigned action and then destroys the popup,
 * so both actions must be set before a click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmRespecNinja : MonoBehaviour
{
	public Button buttonOK;
	public Button buttonCancel;
	
	public Action onOKAction;
	public Action onCancelAction;

	void Start()
	{
		buttonOK.onClick.AddListener(() => {
			onOKAction.Invoke();
			Destroy(this.gameObject);
		});
		
		buttonCancel.onClick.AddListener(() => {
			onCancelAction.Invoke();
			Destroy(this.gameObject);
		});

	}
}
