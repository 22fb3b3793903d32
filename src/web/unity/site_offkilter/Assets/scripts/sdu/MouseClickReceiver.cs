/*
 * Passes clicks to the delegate set by SetDelegate. A receiver set to IGNORE returns false, so the
 * dispatcher tries the collider behind it.
 */
using System;
using UnityEngine;

public class MouseClickReceiver : MonoBehaviour {

  public enum enumTargetType {
    NORMAL, IGNORE,
  }

  private enumTargetType itsTargetType;

  private Action<int> itsDelegate;

  public void SetDelegate(Action<int> theDelegate) {
    itsDelegate = theDelegate;
  }

  public void SetTargetType(enumTargetType theTargetType) {
    itsTargetType = theTargetType;
  }

  public bool ReceiveClick(int theButton) {
    if (itsTargetType == enumTargetType.IGNORE) {
      return false;
    }
    itsDelegate(theButton);
    return true;
  }

}
