/*
 * Draws up to four grid points as a line, decoding each cell index on a 14-column grid into x and
 * y.
 */
using UnityEngine;

public class PathLineDisplay : MonoBehaviour {

  private LineRenderer itsRenderer;

  private Vector3[] itsPositions = new Vector3[4];

  private void Awake() {
    itsRenderer = GetComponent<LineRenderer>();
  }

  public void ShowPath(int[] thePath) {
    int theCount = 0;
    for (int i = 0; i < 4; i++) {
      // A negative entry ends the path, so thePath needs four entries or an earlier negative one.
      if (thePath[i] < 0) {
        break;
      }
      // For example, cell 31 gives x=3 and y=2.
      itsPositions[i].x = thePath[i] % 14;
      itsPositions[i].y = thePath[i] / 14;
      theCount = i + 1;
    }
    // If the first entry is negative, the count is zero and the line is enabled but empty.
    itsRenderer.positionCount = theCount;
    for (int i = 0; i < theCount; i++) {
      itsRenderer.SetPosition(i, itsPositions[i]);
    }
    itsRenderer.enabled = true;
  }

  public void HidePath() {
    itsRenderer.enabled = false;
  }

}
