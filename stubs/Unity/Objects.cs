// A stand-in for the Unity engine, not Unity: its objects, components and transforms,
// with Instantiate copying serialized fields as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
  /// <summary>
  /// Components sit in a list on each object and children in a list on each transform; Instantiate
  /// first builds the copied tree, then fills its fields.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class SerializeField : Attribute
  {
  }

  public class Object
  {
    public string name;

    public static GameObject Instantiate(GameObject theOriginal, Transform theParent)
    {
      var theCopies = new Dictionary<object, object>();
      GameObject theCopy = CopyTree(theOriginal, theCopies);
      foreach (KeyValuePair<object, object> thePair in theCopies) {
        CopyFields(thePair.Key, thePair.Value, theCopies);
      }
      theCopy.transform.SetParent(theParent);
      SceneRunner.Wake(theCopy);
      return theCopy;
    }

    public static void Destroy(Object theObject)
    {
      // Removal is immediate, and a GameObject throws on the cast, unlike Unity, which accepts
      // GameObjects and destroys at the end of the frame.
      var theComponent = (Component)theObject;
      theComponent.gameObject.itsComponents.Remove(theComponent);
    }

    private static GameObject CopyTree(GameObject theOriginal, Dictionary<object, object> theCopies)
    {
      var theCopy = new GameObject(theOriginal.name);
      theCopy.SetActive(theOriginal.activeSelf);
      theCopies[theOriginal] = theCopy;
      theCopies[theOriginal.transform] = theCopy.transform;
      foreach (Component theComponent in theOriginal.itsComponents) {
        if (theComponent != theOriginal.transform) {
          theCopies[theComponent] = theCopy.AddComponent(theComponent.GetType());
        }
      }
      foreach (Transform theChild in theOriginal.transform) {
        CopyTree(theChild.gameObject, theCopies).transform.SetParent(theCopy.transform);
      }
      return theCopy;
    }

    private static void CopyFields(object theOriginal, object theCopy, Dictionary<object, object> theCopies)
    {
      for (Type theType = theOriginal.GetType(); theType != typeof(Object); theType = theType.BaseType) {
        foreach (FieldInfo theField in theType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
          if ((theField.IsPublic || theField.IsDefined(typeof(SerializeField))) && !theField.IsInitOnly) {
            object theValue = theField.GetValue(theOriginal);
            // Arrays and lists are shared with the original, unlike Unity, which gives the copy
            // its own; only references into the copied tree are redirected.
            theField.SetValue(theCopy, (theValue != null) && theCopies.ContainsKey(theValue) ? theCopies[theValue] : theValue);
          }
        }
      }
    }
  }

  public class GameObject : Object
  {
    internal List<Component> itsComponents = new List<Component>();

    public GameObject(string theName)
    {
      name = theName;
      transform = (Transform)AddComponent(typeof(Transform));
    }

    public Transform transform { get; }

    public bool activeSelf { get; private set; } = true;

    public bool activeInHierarchy => activeSelf && ((transform.parent == null) || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool theValue)
    {
      activeSelf = theValue;
      SceneRunner.Wake(this);
    }

    public T GetComponent<T>()
    {
      foreach (Component theComponent in itsComponents) {
        if (theComponent is T theFound) {
          return theFound;
        }
      }
      return default;
    }

    public Component AddComponent(Type theType)
    {
      var theComponent = (Component)Activator.CreateInstance(theType, true);
      theComponent.gameObject = this;
      itsComponents.Add(theComponent);
      return theComponent;
    }
  }

  public class Component : Object
  {
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public T GetComponent<T>()
    {
      return gameObject.GetComponent<T>();
    }
  }

  public class Behaviour : Component
  {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour
  {
    internal bool isAwake;

    internal bool isStarted;

    public void StartCoroutine(IEnumerator theRoutine)
    {
      SceneRunner.StartCoroutine(theRoutine);
    }

    public void StartCoroutine(string theMethodName)
    {
      MethodInfo theMethod = GetType().GetMethod(theMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      StartCoroutine((IEnumerator)theMethod.Invoke(this, null));
    }

    public static void print(object theMessage)
    {
      Console.WriteLine(theMessage);
    }
  }

  public class Transform : Component, IEnumerable
  {
    private List<Transform> itsChildren = new List<Transform>();

    public Vector3 localPosition;

    public Transform parent { get; private set; }

    public Vector3 position => (parent == null) ? localPosition : parent.position + localPosition;

    /// <summary>
    /// localPosition is kept, so the world position shifts, unlike Unity's SetParent, which keeps
    /// the world position by default.
    /// </summary>
    public void SetParent(Transform theParent)
    {
      parent?.itsChildren.Remove(this);
      parent = theParent;
      parent?.itsChildren.Add(this);
    }

    public Transform Find(string thePath)
    {
      Transform theFound = this;
      foreach (string theName in thePath.Split('/')) {
        theFound = theFound?.itsChildren.Find(theChild => theChild.gameObject.name == theName);
      }
      return theFound;
    }

    public IEnumerator GetEnumerator()
    {
      return new List<Transform>(itsChildren).GetEnumerator();
    }
  }
}
