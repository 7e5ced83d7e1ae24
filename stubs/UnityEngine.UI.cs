// Stand-in for the Unity engine's UI (UnityEngine.UI): Graphic, Text, Image, Button, InputField, Slider
// and ScrollRect, all MonoBehaviours that only keep their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
        }

        internal override void OnCloned(Component source, Dictionary<Object, Object> map)
        {
            _onClick = new ButtonClickedEvent();
            _onClick.CopyListeners(((Button)source)._onClick, map);
        }
    }

    public class InputField : MonoBehaviour
    {
        private string _text = "";
        public Text textComponent;

        /// <summary>Setting it also sets the text of textComponent.</summary>
        public string text
        {
            get { return _text; }
            set
            {
                // Unlike Unity's InputField, this stub has no onValueChanged event, so setting the
                // text notifies no one.
                _text = value ?? "";
                if (textComponent != null)
                {
                    textComponent.text = _text;
                }
            }
        }
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _minValue;
        private float _maxValue = 1f;
        private float _value;
        private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
        }

        public float minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                Set(_value);
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                Set(_value);
            }
        }

        /// <summary>Clamped to [minValue, maxValue]; onValueChanged fires when the clamped value changes.</summary>
        public float value
        {
            get { return _value; }
            set { Set(value); }
        }

        /// <summary>
        /// Unlike Unity's Slider, this stub has no wholeNumbers rounding and no
        /// SetValueWithoutNotify. Otherwise the clamp and the check for an unchanged value act as
        /// Unity's do.
        /// </summary>
        private void Set(float input)
        {
            float clamped = Mathf.Clamp(input, _minValue, _maxValue);
            if (clamped == _value)
            {
                return;
            }
            _value = clamped;
            _onValueChanged.Invoke(clamped);
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// This is a plain field here, whereas setting normalizedPosition in Unity scrolls the
        /// content.
        /// </summary>
        public Vector2 normalizedPosition;
    }
}
