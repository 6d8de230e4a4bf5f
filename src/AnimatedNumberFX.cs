/*
 * Shows a short text popup pinned on screen over a world object and removes it once its animation
 * finishes. Awake finds the `Text` on the animator's object and an optional `Localize` child, and
 * it hooks the animator's completion event to destroy this object. A caller must call `SetText` to
 * supply the text and the object to follow. After that call, `Update` re-anchors the text to that
 * object's screen position every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Melbevia.Localization;

public class AnimatedNumberFX : MonoBehaviour
{
    #region MEMBER VARIABLES
    public TypefaceAnimator typefaceAnimator;

    private Text textComponent;
    private Localize localizeComponent;
    
    private Transform parentTransform;
    #endregion
    #region UNITY METHOD
    private void Awake()
    {       
        textComponent = typefaceAnimator.GetComponent<Text>();
        localizeComponent = GetComponentInChildren<Localize>();
        
        // The listener destroys the whole popup, so each instance lives for exactly one animation
        // run.
        typefaceAnimator.onComplete.AddListener(() =>
        {
            Destroy(gameObject);
        }
        );
    }
    #endregion
    #region PUBLIC INTERFACE

    public void SetText(Transform parent, string animText, bool localize)
    {
        // When `localize` is true, `animText` is treated as a key for `Localize` to resolve;
        // otherwise it is shown as given. Without a `Localize` child, both branches write the raw
        // string straight into the `Text`.
        if (localize)
        {
            if (localizeComponent != null)
            {
                localizeComponent.UpdateKey(animText);
            }
            else
            {
                textComponent.text = animText;
            }
        }
        else
        {
            if (localizeComponent != null)
            {
                localizeComponent.SetText(animText);
            }
            else
            {
                textComponent.text = animText;
            }
        }

        parentTransform = parent;
        // Viewport coordinates run from 0 to 1 across the main camera's view, so giving
        // `anchorMin` and `anchorMax` the same value pins the text to that fraction of its parent
        // rect. For example, (0.5, 0.5) is the centre.
        Vector2 anchor = Camera.main.WorldToViewportPoint(parentTransform.position);
        textComponent.rectTransform.anchorMin = anchor;
        textComponent.rectTransform.anchorMax = anchor;
        
    }

    private void Update()
    {

        // The null check keeps `Update` idle until `SetText` runs, and also stops it once the
        // followed object is destroyed.
        if (parentTransform != null)
        {
            Vector2 anchor = Camera.main.WorldToViewportPoint(parentTransform.position);
            textComponent.rectTransform.anchorMin = anchor;
            textComponent.rectTransform.anchorMax = anchor;
        }

        
    }

    #endregion
}
