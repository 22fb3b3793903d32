// A stand-in for Unity's UI, events and TextMeshPro, not Unity: the state that the scripts set and the host reads.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
  /// <summary>
  /// Listeners run in the order they were added, and sliders and toggles notify only on a real
  /// change.
  /// </summary>
  public delegate void UnityAction();

  public delegate void UnityAction<T0>(T0 theArgument);

  public class UnityEvent
  {
    private List<UnityAction> itsListeners = new List<UnityAction>();

    public void AddListener(UnityAction theListener)
    {
      itsListeners.Add(theListener);
    }

    public void Invoke()
    {
      itsListeners.ForEach(theListener => theListener());
    }
  }

  public class UnityEvent<T0>
  {
    private List<UnityAction<T0>> itsListeners = new List<UnityAction<T0>>();

    public void AddListener(UnityAction<T0> theListener)
    {
      itsListeners.Add(theListener);
    }

    public void Invoke(T0 theArgument)
    {
      itsListeners.ForEach(theListener => theListener(theArgument));
    }
  }
}

namespace UnityEngine.UI
{
  public class Image : Behaviour
  {
    public Sprite sprite;

    public Color color = new Color(1f, 1f, 1f);
  }

  public struct SpriteState
  {
    public Sprite highlightedSprite;

    public Sprite pressedSprite;

    public Sprite disabledSprite;
  }

  public class Selectable : Behaviour
  {
    public bool interactable = true;
  }

  public class Button : Selectable
  {
    public UnityEvent onClick = new UnityEvent();

    public SpriteState spriteState;
  }

  public class Slider : Selectable
  {
    [SerializeField]
    private float itsValue;

    public UnityEvent<float> onValueChanged = new UnityEvent<float>();

    public float value
    {
      get => itsValue;
      set
      {
        // Any value is stored, unlike Unity, which clamps a slider's value to its min and max, 0
        // to 1 by default.
        if (value != itsValue) {
          itsValue = value;
          onValueChanged.Invoke(value);
        }
      }
    }

    public void SetValueWithoutNotify(float theValue)
    {
      itsValue = theValue;
    }
  }

  public class Toggle : Selectable
  {
    [SerializeField]
    private bool itsIsOn;

    public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

    public bool isOn
    {
      get => itsIsOn;
      set
      {
        if (value != itsIsOn) {
          itsIsOn = value;
          onValueChanged.Invoke(value);
        }
      }
    }
  }
}

namespace TMPro
{
  public class TextMeshProUGUI : UnityEngine.Behaviour
  {
    public string text;
  }
}
