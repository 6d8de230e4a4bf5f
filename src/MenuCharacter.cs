/*
 * Holds the attachment points, body parts and equipment objects of a character model shown in
 * menus, finds its weapon under the sword transform, and frees its generated texture by ninjaID
 * when destroyed.
 */
using UnityEngine;

public class MenuCharacter : MonoBehaviour
{
    public Transform headTransform;
    public Transform backTransform;
    public Transform swordTransform;

    public Transform leftHandTransform;
    public Transform rightHandTransform;

    public GameObject[] bodyparts;

    public GameObject hairGameObject;
    public GameObject helmetGameObject;
    public GameObject weaponGameObject;

    public int ninjaID;

    public Weapon GetWeapon()
    {
        // With no sword transform assigned, null is returned without searching.
        if (swordTransform == null) { return null; }
        return swordTransform.GetComponentInChildren<Weapon>();
    }

    private void OnDestroy()
    {
        CharacterBuilder.CleanupMenuCharacterTexture(ninjaID);
    }
}
