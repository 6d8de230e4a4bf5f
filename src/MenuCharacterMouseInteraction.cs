/*
 * Forwards a mouse press and release on this object's collider to onClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCharacterMouseInteraction : MonoBehaviour
{
    public Button.ButtonClickedEvent onClick {get;set;}

    void OnMouseUpAsButton()
    {
        onClick.Invoke();
    }
}
