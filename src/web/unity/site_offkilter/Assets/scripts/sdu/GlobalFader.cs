/*
 * Fades a full-screen Image through one static instance, so the static methods work only after
 * this object has woken. Awake records the instance and paints the image opaque black. Start then
 * runs the start action, begins a fade-in over the start time and calls the fade action at once,
 * so SetStartAction must be called before Start. Each fade steps alpha linearly once a frame and
 * calls its action at the end; for example, 0 to 1 over 0.5 s reaches 0.5 after 15 frames of 1/60
 * s.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GlobalFader : MonoBehaviour {

  private static GlobalFader itsInstance;

  private static float itsStartTime;

  private static Action itsStartAction;

  private static Action itsFadeAction;

  private Image itsImage;

  public static void SetStartAction(float theTime, Action theStartAction, Action theFadeAction) {
    itsStartTime = theTime;
    itsStartAction = theStartAction;
    itsFadeAction = theFadeAction;
  }

  public static void FadeOut(float theTime, Action theAction) {
    FadeOut(theTime, Color.black, theAction);
  }

  public static void FadeOut(float theTime, Color theColor, Action theAction) {
    itsInstance.StartCoroutine(itsInstance.FadeSequence(theColor, 0f, 1f, theTime, theAction));
  }

  public static void FadeIn(float theTime, Action theAction) {
    // Fades in whatever colour is shown now, such as the colour of the last fade-out.
    itsInstance.StartCoroutine(itsInstance.FadeSequence(itsInstance.itsImage.color, 1f, 0f, theTime, theAction));
  }

  private void Awake() {
    itsInstance = this;
    itsImage = GetComponent<Image>();
    itsImage.color = Color.black;
  }

  private void Start() {
    itsStartAction();
    FadeIn(itsStartTime, null);
    itsFadeAction();
  }

  private IEnumerator FadeSequence(Color theColor, float theFromAlpha, float theToAlpha, float theTime, Action theAction) {
    float theElapsed = 0f;
    while (theElapsed < theTime) {
      theColor.a = theFromAlpha + (theToAlpha - theFromAlpha) * theElapsed / theTime;
      itsImage.color = theColor;
      yield return null;
      theElapsed += Time.deltaTime;
    }
    theColor.a = theToAlpha;
    itsImage.color = theColor;
    if (theAction != null) {
      theAction();
    }
  }

}
