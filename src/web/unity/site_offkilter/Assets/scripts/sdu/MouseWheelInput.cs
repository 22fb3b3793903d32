/*
 * Reports each frame's vertical scroll to the delegate, skipping frames with no scroll;
 * SetDelegate must come first.
 */
using System;
using UnityEngine;

public class MouseWheelInput : MonoBehaviour {

  private Action<float> itsDelegate;

  public void SetDelegate(Action<float> theDelegate) {
    itsDelegate = theDelegate;
  }

  private void Update() {
    float theValue = Input.mouseScrollDelta.y;
    if (theValue != 0f) {
      itsDelegate(theValue);
    }
  }

}
