/*
 * While switched on by SetActive, turns each press of mouse buttons 0 to 2 into a click on the
 * colliders under the pointer.
 */
using UnityEngine;

public class MouseClickDispatcher : MonoBehaviour {

  private bool isActive;

  public void SetActive(bool theValue) {
    isActive = theValue;
  }

  private void Update() {
    if (isActive) {
      for (int theButton = 0; theButton < 3; theButton++) {
        if (Input.GetMouseButtonDown(theButton)) {
          Dispatch(theButton);
        }
      }
    }
  }

  private void Dispatch(int theButton) {
    Vector3 thePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    foreach (Collider2D theCollider in Physics2D.OverlapPointAll(thePoint)) {
      MouseClickReceiver theReceiver = theCollider.GetComponent<MouseClickReceiver>();
      // Stops at the first receiver that takes the click, or at any collider without a receiver,
      // which blocks those behind it.
      if ((theReceiver == null) || theReceiver.ReceiveClick(theButton)) {
        break;
      }
    }
  }

}
