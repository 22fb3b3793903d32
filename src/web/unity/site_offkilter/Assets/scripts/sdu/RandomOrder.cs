/*
 * Holds a permutation of 0 to count-1 that starts in order. ShuffleOrder reshuffles it in place
 * with a Fisher–Yates swap, and the indexer reads position i.
 */
using UnityEngine;

public class RandomOrder {

  private int[] itsOrder;

  public RandomOrder(int theCount) {
    itsOrder = new int[theCount];
    for (int i = 0; i < theCount; i++) {
      itsOrder[i] = i;
    }
  }

  public void ShuffleOrder() {
    for (int i = itsOrder.Length - 1; 0 < i; i--) {
      int theIndex = Random.Range(0, i + 1);
      int theValue = itsOrder[i];
      itsOrder[i] = itsOrder[theIndex];
      itsOrder[theIndex] = theValue;
    }
  }

  public int this[int theIndex] {
    get {
      return itsOrder[theIndex];
    }
  }

}
