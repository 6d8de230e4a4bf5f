// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, Dropdown, InputField): they hold their values
// and raise their events when code changes a value or invokes an event; pointer and keyboard handling is left out
// (a click is onClick.Invoke()). Serialized fields are named after the property with a leading underscore.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool _interactable = true;
		[SerializeField] Image _image;

		public bool interactable
		{
			get { return _interactable; }
			set { _interactable = value; }
		}

		// The control's target image: the one set in code, else the Image on the same object (added if missing).
		public Image image
		{
			get
			{
				if (_image != null)
					return _image;
				Image own = GetComponent<Image>();
				return own != null ? own : gameObject.AddComponent<Image>();
			}
			set { _image = value; }
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] ButtonClickedEvent _onClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return _onClick; }
			set { _onClick = value; }
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool _isOn = true;

		// Setting a different value raises onValueChanged with it.
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string _text;

			public OptionData(string text)
			{
				_text = text;
			}

			public string text
			{
				get { return _text; }
				set { _text = value; }
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField] Text _captionText;
		[SerializeField] List<OptionData> _options = new List<OptionData>();
		[SerializeField] int _value;
		[SerializeField] DropdownEvent _onValueChanged = new DropdownEvent();

		// The label showing the chosen option: the one wired by the data, else the first Text below the dropdown,
		// else a new child "Label".
		public Text captionText
		{
			get
			{
				if (_captionText == null)
					_captionText = GetComponentInChildren<Text>();
				if (_captionText == null)
				{
					GameObject label = new GameObject("Label");
					label.transform.SetParent(transform, false);
					_captionText = label.AddComponent<Text>();
				}
				return _captionText;
			}
			set { _captionText = value; }
		}

		public List<OptionData> options
		{
			get { return _options; }
			set
			{
				_options = value;
				RefreshShownValue();
			}
		}

		// Setting a different index (kept within the options) shows that option and raises onValueChanged with it.
		public int value
		{
			get { return _value; }
			set
			{
				int v = Math.Max(0, Math.Min(value, _options.Count - 1));
				if (v == _value)
					return;
				_value = v;
				RefreshShownValue();
				onValueChanged.Invoke(v);
			}
		}

		public DropdownEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public void AddOptions(List<string> options)
		{
			foreach (string o in options)
				_options.Add(new OptionData(o));
			RefreshShownValue();
		}

		public void RefreshShownValue()
		{
			captionText.text = _value < _options.Count ? _options[_value].text : "";
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[SerializeField] string _text = "";
		[SerializeField] SubmitEvent _onEndEdit = new SubmitEvent();

		public string text
		{
			get { return _text; }
			set { _text = value ?? ""; }
		}

		// Raised by whoever finishes an edit (a driver or test that types into the field) with the final text.
		public SubmitEvent onEndEdit
		{
			get { return _onEndEdit; }
			set { _onEndEdit = value; }
		}
	}
}
