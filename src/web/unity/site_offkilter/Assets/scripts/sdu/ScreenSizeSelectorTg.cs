/*
 * Couples each toggle to the window size at the same index. Turning one on turns the others off
 * and sets a windowed resolution of that size; turning a toggle off does nothing by itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenSizeSelectorTg : MonoBehaviour {

  [SerializeField]
  private Toggle[] itsToggles;

  [SerializeField]
  private Vector2[] itsScreenSizes;

  private void Awake() {
    for (int i = 0; i < itsToggles.Length; i++) {
      int theIndex = i;
      itsToggles[i].onValueChanged.AddListener(theValue => ChangeScreenSize(theIndex, theValue));
    }
  }

  public void SetOperationAvail(bool theValue) {
    foreach (Toggle theToggle in itsToggles) {
      theToggle.interactable = theValue;
    }
  }

  private void ChangeScreenSize(int theIndex, bool theValue) {
    if (theValue) {
      for (int i = 0; i < itsToggles.Length; i++) {
        itsToggles[i].isOn = (i == theIndex);
      }
      Screen.SetResolution((int)itsScreenSizes[theIndex].x, (int)itsScreenSizes[theIndex].y, false);
    }
  }

}
