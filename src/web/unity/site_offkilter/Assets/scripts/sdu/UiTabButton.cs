/*
 * Selecting a tab disables its own button, enables the others and reports the index to the
 * delegate set by SetDelegate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiTabButton : MonoBehaviour {

  [SerializeField]
  private Button[] itsTabButtons;

  private Action<int> itsDelegate;

  public void SetDelegate(Action<int> theDelegate) {
    itsDelegate = theDelegate;
  }

  public void SelectTab(int theIndex) {
    for (int i = 0; i < itsTabButtons.Length; i++) {
      itsTabButtons[i].interactable = (i != theIndex);
    }
    itsDelegate(theIndex);
  }

}
