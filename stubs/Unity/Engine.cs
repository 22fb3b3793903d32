// A stand-in for the Unity engine, not Unity: the engine's part (the running scene, wake order,
// frames, coroutines, input, 2D point query, screen, application and PlayerPrefs in a text file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
  /// <summary>
  /// What the host calls: load a scene's root objects, then step its frames.
  /// </summary>
  public static class SceneRunner
  {
    private static List<GameObject> itsRoots = new List<GameObject>();

    private static List<Routine> itsRoutines = new List<Routine>();

    private static float itsClock;

    private static int itsFrame;

    private class Routine
    {
      public Stack<IEnumerator> itsStack = new Stack<IEnumerator>();

      public float itsResumeTime;

      public int itsYieldFrame;
    }

    public static bool IsWaiting => 0 < itsRoutines.Count;

    public static void Load(params GameObject[] theRoots)
    {
      itsRoots = new List<GameObject>(theRoots);
      itsRoutines.Clear();
      Application.isQuitRequested = false;
      foreach (GameObject theRoot in theRoots) {
        Wake(theRoot);
      }
    }

    public static void Step()
    {
      itsFrame++;
      itsClock += Time.deltaTime;
      foreach (MonoBehaviour theBehaviour in Running<MonoBehaviour>()) {
        if (!theBehaviour.isStarted) {
          theBehaviour.isStarted = true;
          Call(theBehaviour, "Start");
        }
      }
      foreach (MonoBehaviour theBehaviour in Running<MonoBehaviour>()) {
        Call(theBehaviour, "Update");
      }
      // Routines here belong to no object and keep running after their object is deactivated,
      // unlike Unity, which stops an object's coroutines when it is deactivated.
      foreach (Routine theRoutine in itsRoutines.ToArray()) {
        if ((theRoutine.itsYieldFrame < itsFrame) && (theRoutine.itsResumeTime <= itsClock)) {
          Advance(theRoutine);
        }
      }
      Input.EndFrame();
    }

    /// <summary>
    /// The enabled components of type T on active objects of the scene, in hierarchy order.
    /// </summary>
    internal static List<T> Running<T>() where T : Behaviour
    {
      var theFound = new List<T>();
      foreach (GameObject theRoot in itsRoots) {
        Collect(theRoot.transform, theFound);
      }
      return theFound;
    }

    private static void Collect<T>(Transform theTransform, List<T> theFound) where T : Behaviour
    {
      if (theTransform.gameObject.activeSelf) {
        theFound.AddRange(theTransform.gameObject.itsComponents.OfType<T>().Where(theComponent => theComponent.enabled));
        foreach (Transform theChild in theTransform) {
          Collect(theChild, theFound);
        }
      }
    }

    internal static void Wake(GameObject theObject)
    {
      Transform theRoot = theObject.transform;
      while (theRoot.parent != null) {
        theRoot = theRoot.parent;
      }
      if (theObject.activeInHierarchy && itsRoots.Contains(theRoot.gameObject)) {
        WakeTree(theObject);
      }
    }

    private static void WakeTree(GameObject theObject)
    {
      if (theObject.activeSelf) {
        foreach (MonoBehaviour theBehaviour in theObject.itsComponents.OfType<MonoBehaviour>().ToArray()) {
          if (!theBehaviour.isAwake) {
            theBehaviour.isAwake = true;
            Call(theBehaviour, "Awake");
          }
        }
        foreach (Transform theChild in theObject.transform) {
          WakeTree(theChild.gameObject);
        }
      }
    }

    private static void Call(MonoBehaviour theBehaviour, string theMethodName)
    {
      MethodInfo theMethod = theBehaviour.GetType().GetMethod(theMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      try {
        theMethod?.Invoke(theBehaviour, null);
      }
      catch (TargetInvocationException theException) {
        ExceptionDispatchInfo.Capture(theException.InnerException).Throw();
      }
    }

    internal static void StartCoroutine(IEnumerator theEnumerator)
    {
      var theRoutine = new Routine();
      theRoutine.itsStack.Push(theEnumerator);
      itsRoutines.Add(theRoutine);
      Advance(theRoutine);
    }

    private static void Advance(Routine theRoutine)
    {
      while (0 < theRoutine.itsStack.Count) {
        IEnumerator theTop = theRoutine.itsStack.Peek();
        if (!theTop.MoveNext()) {
          theRoutine.itsStack.Pop();
        }
        else if (theTop.Current is IEnumerator theNested) {
          theRoutine.itsStack.Push(theNested);
        }
        else {
          theRoutine.itsYieldFrame = itsFrame;
          theRoutine.itsResumeTime = itsClock + ((theTop.Current is WaitForSeconds theWait) ? theWait.itsSeconds : 0f);
          return;
        }
      }
      itsRoutines.Remove(theRoutine);
    }
  }

  public class WaitForSeconds
  {
    internal float itsSeconds;

    public WaitForSeconds(float theSeconds)
    {
      itsSeconds = theSeconds;
    }
  }

  public static class Time
  {
    /// <summary>
    /// Fixed at 1/60 second for every frame, unlike Unity, where it is the measured time of the
    /// last frame.
    /// </summary>
    public static float deltaTime => 1f / 60f;
  }

  /// <summary>
  /// The mouse as the host sets it for the next frame.
  /// </summary>
  public static class Input
  {
    private static bool[] itsHeld = new bool[3];

    private static bool[] itsDown = new bool[3];

    public static Vector3 mousePosition { get; set; }

    public static Vector2 mouseScrollDelta { get; set; }

    public static bool GetMouseButton(int theButton) => itsHeld[theButton];

    public static bool GetMouseButtonDown(int theButton) => itsDown[theButton];

    public static void SetMouseButton(int theButton, bool theHeld)
    {
      itsDown[theButton] = theHeld && !itsHeld[theButton];
      itsHeld[theButton] = theHeld;
    }

    internal static void EndFrame()
    {
      Array.Clear(itsDown);
      mouseScrollDelta = new Vector2(0f, 0f);
    }
  }

  public static class Physics2D
  {
    public static Collider2D[] OverlapPointAll(Vector2 thePoint)
    {
      return SceneRunner.Running<BoxCollider2D>()
        .Where(theCollider => (Math.Abs(thePoint.x - theCollider.transform.position.x) <= theCollider.size.x / 2f)
                           && (Math.Abs(thePoint.y - theCollider.transform.position.y) <= theCollider.size.y / 2f))
        .OrderBy(theCollider => theCollider.transform.position.z).ToArray();
    }
  }

  public class Camera
  {
    public static Camera main { get; } = new Camera();

    /// <summary>
    /// Returns the screen position unchanged, unlike Unity, which projects it through the camera.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 thePosition) => thePosition;
  }

  public static class Screen
  {
    public static int width { get; private set; } = 1280;

    public static int height { get; private set; } = 720;

    /// <summary>
    /// Ignores the full-screen argument, unlike Unity, which applies that mode.
    /// </summary>
    public static void SetResolution(int theWidth, int theHeight, bool theFullScreen)
    {
      width = theWidth;
      height = theHeight;
    }
  }

  public static class Application
  {
    public static bool isEditor => false;

    /// <summary>
    /// A fixed string in this stub, where Unity gives the version set in the project's player
    /// settings.
    /// </summary>
    public static string version => "1.0";

    /// <summary>
    /// Set by Quit, for the host to end the program.
    /// </summary>
    public static bool isQuitRequested { get; internal set; }

    /// <summary>
    /// Only sets a flag for the host, where Unity's Quit shuts the player down.
    /// </summary>
    public static void Quit()
    {
      isQuitRequested = true;
    }
  }

  /// <summary>
  /// Kept in a plain text file, one key=value a line, whose path the host sets.
  /// </summary>
  public static class PlayerPrefs
  {
    private static string itsFilePath;

    private static Dictionary<string, string> itsValues = new Dictionary<string, string>();

    public static string FilePath
    {
      set
      {
        itsFilePath = value;
        itsValues = File.Exists(value)
          ? File.ReadAllLines(value).Where(theLine => theLine.Contains('=')).ToDictionary(theLine => theLine.Split('=')[0], theLine => theLine.Substring(theLine.IndexOf('=') + 1))
          : new Dictionary<string, string>();
      }
    }

    public static string GetString(string theKey, string theDefault) => itsValues.TryGetValue(theKey, out string theValue) ? theValue : theDefault;

    public static int GetInt(string theKey, int theDefault) => int.TryParse(GetString(theKey, null), out int theValue) ? theValue : theDefault;

    public static void SetString(string theKey, string theValue)
    {
      itsValues[theKey] = theValue;
      // Rewrites the whole file on every set, where Unity keeps changes in memory until Save or
      // quit.
      File.WriteAllLines(itsFilePath, itsValues.Select(thePair => thePair.Key + "=" + thePair.Value));
    }

    public static void SetInt(string theKey, int theValue)
    {
      SetString(theKey, theValue.ToString());
    }
  }
}
