/*
 * Shows the localized string for key in the attached UI Text and reapplies it, with the current
 * font and alignment, whenever Localization.Instance raises LocalizationChanged. An empty key
 * makes the label's current text become the key, so later changes look that text up. Left-anchored
 * labels are switched to the matching right anchor for right-to-left languages. ExecuteInEditMode
 * makes this run in the editor too.
 */
using UnityEngine;

namespace Melbevia.Localization
{
    [ExecuteInEditMode]
    [RequireComponent(typeof (UnityEngine.UI.Text))]
    public class Localize : MonoBehaviour
    {
        UnityEngine.UI.Text label;
        /// <summary>
        /// Prevents the first OnEnable, which runs before Start, from localizing; Start does that
        /// itself.
        /// </summary>
        bool _started = false;

        public string key;

        public bool _useCustomFont = true;
        public bool _rightAlignRightToLeft = true;

        /// <summary>
        /// Alignment captured in Awake, used as the baseline so repeated direction switches restore
        /// the original anchor.
        /// </summary>
        TextAnchor _originalAnchor;


        public string value
        {
            set { label.text = value; }
        }

        /// <summary>
        /// Clearing key makes OnLocalize adopt text as the new key, so a later language change
        /// looks text up.
        /// </summary>
        public void SetText(string text)
        {
            value = text;
            key = null;
            OnLocalize();
        }

        /// <summary>
        /// An empty newKey keeps the previous key and text.
        /// </summary>
        public void UpdateKey(string newKey)
        {
            if (string.IsNullOrEmpty(newKey) == false)
            {
                key = newKey;
                value = Localization.Instance.Get(key);
            }
            else
            {
                Debug.LogWarning("Ignoring attempt to replace existing key '" + key + "' with null or empty string");
            }
        }

        void Awake()
        {
            Localization.Instance.LocalizationChanged += OnLocalize;
            label = GetComponent<UnityEngine.UI.Text>();

            _originalAnchor = label.alignment;
        }

        void Start()
        {
            _started = true;
            OnLocalize();
        }

        void OnDestroy()
        {
            // Unsubscribes so the singleton's event stops calling this destroyed component.
            Localization.Instance.LocalizationChanged -= OnLocalize;
            label = null;
        }

        void OnEnable()
        {
            if (_started)
            {
                OnLocalize();
            }
        }

        public void OnLocalize()
        {
            if (_useCustomFont)
            {
                label.font = Localization.Instance.Font;
            }

            // Restores the original anchor first, so a switch back to left-to-right undoes an
            // earlier right anchor.
            if (label.alignment != _originalAnchor)
            {
                label.alignment = _originalAnchor;
            }

            // Only the three left anchors are flipped; centered and right anchors stay unchanged.
            if (_rightAlignRightToLeft)
            {
                if (_originalAnchor == TextAnchor.UpperLeft && Localization.Instance.Direction == Directionality.RightToLeft)
                {
                    label.alignment = TextAnchor.UpperRight;
                }
                if (_originalAnchor == TextAnchor.MiddleLeft && Localization.Instance.Direction == Directionality.RightToLeft)
                {
                    label.alignment = TextAnchor.MiddleRight;
                }
                if (_originalAnchor == TextAnchor.LowerLeft && Localization.Instance.Direction == Directionality.RightToLeft)
                {
                    label.alignment = TextAnchor.LowerRight;
                }
            }

            // With no key, the label's current text is taken as the key instead of being replaced.
            if (string.IsNullOrEmpty(key))
            {
                key = label.text;
            }
            else
            {
                value = Localization.Instance.Get(key);
            }
        }
    }
}
