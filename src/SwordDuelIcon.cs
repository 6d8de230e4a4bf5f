/*
 * Draws a horizontal duel meter from four UI images pinned just below the player character's
 * screen position, and shows it only while the player profile level is zero or below. Awake
 * measures how far the pointer may travel and hides the meter. While the meter is shown, each
 * Update re-anchors the images and slides the pointer and green fill by the combat manager's
 * DuellingStatus. Show switches the images and the component together, so Update runs only while
 * the meter is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwordDuelIcon : MonoBehaviour
{
    public Image imageBG;
    public Image imagePointer;
    public Image imageGreenFill;
    public Image imageRedFill;

    private Vector3 screenPos;

    public float status = 0.5f;

    public float hitRadius = 128.0f;

    private float extent = 260.0f;

    private Vector3 offset = new Vector3(0.0f, -110.0f, 0.0f);

    void Awake()
    {
        if (imageRedFill != null)
        {
            Vector3[] corners = new Vector3[4];
            imageRedFill.rectTransform.GetWorldCorners(corners);
            // Half the red fill's world width, so the pointer moves from -extent to +extent around
            // the centre; if no red fill is assigned, the default 260 stays.
            extent = (corners[3].x - corners[0].x) * 0.5f;
        }

        Show(false);
    }

    public void Show(bool visible)
    {
        // A profile level above zero keeps the meter hidden even when visible is true.
        if (visible && GameController.Instance.PlayerProfile.Level <= 0)
        {
            imageBG.gameObject.SetActive(true);
            imagePointer.gameObject.SetActive(true);
            imageGreenFill.gameObject.SetActive(true);
            imageRedFill.gameObject.SetActive(true);

            enabled = true;
        }
        else
        {
            imageBG.gameObject.SetActive(false);
            imagePointer.gameObject.SetActive(false);
            imageGreenFill.gameObject.SetActive(false);
            imageRedFill.gameObject.SetActive(false);

            enabled = false;
        }
    }

    private void PositionObjects()
    {
        // The offset moves the anchor 110 screen units below the character.
        screenPos = Camera.main.WorldToScreenPoint(GamePlayer.Instance.Player.Character.transform.position) + offset;

        imageBG.transform.position = screenPos;
        imagePointer.transform.position = screenPos;
        imageGreenFill.transform.position = screenPos;
        imageRedFill.transform.position = screenPos;
    }

    /// <summary>
    /// Tests against this component's own transform projected to the screen, not against screenPos,
    /// with hitRadius in screen units.
    /// </summary>
    public bool IsPointInsideIcon(Vector2 point)
    {
        // Get the icon's position on screen
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(transform.position);

        // Calculate the distance between the point and the icon's position
        float distance = Vector2.Distance(point, screenPoint);

        // If the distance is within the icon's radius, the point is inside the icon
        if (distance <= hitRadius)
        {
            return true;
        }

        // Otherwise, the point is outside the icon
        return false;
    }

    void Update()
    {
        PositionObjects();

        // Maps DuellingStatus linearly onto the bar: 0 gives the left end, 0.5 the centre and 1
        // the right end, so with extent 260 a status of 0.75 puts the pointer 130 right of centre.
        imagePointer.transform.position = screenPos + new Vector3(-extent + GamePlayer.Instance.CombatManager.DuellingStatus * (extent * 2.0f), 0.0f, 0.0f);
        imageGreenFill.fillAmount = GamePlayer.Instance.CombatManager.DuellingStatus;
   }
}
