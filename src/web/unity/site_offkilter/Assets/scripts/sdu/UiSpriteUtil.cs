/*
 * Assigns sprites to UI controls found by fixed child names.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSpriteUtil {

  /// <summary>
  /// Uses four consecutive sprites: normal, highlighted, pressed and disabled. For example, index 4
  /// uses sprites 4 to 7.
  /// </summary>
  public static void SetupButtonS(Transform theButton, Sprite[] theSprites, int theIndex) {
    SpriteState theState = new SpriteState();
    theState.highlightedSprite = theSprites[theIndex + 1];
    theState.pressedSprite = theSprites[theIndex + 2];
    theState.disabledSprite = theSprites[theIndex + 3];
    theButton.GetComponent<Image>().sprite = theSprites[theIndex];
    theButton.GetComponent<Button>().spriteState = theState;
  }

  /// <summary>
  /// The slider must have Background, Fill Area/Fill and Handle Slide Area/Handle children, which
  /// get sprites 0, 1 and 2.
  /// </summary>
  public static void SetupSliderT(Transform theSlider, Sprite[] theSprites) {
    theSlider.Find("Background").GetComponent<Image>().sprite = theSprites[0];
    theSlider.Find("Fill Area/Fill").GetComponent<Image>().sprite = theSprites[1];
    theSlider.Find("Handle Slide Area/Handle").GetComponent<Image>().sprite = theSprites[2];
  }

  /// <summary>
  /// Only direct children that carry a Toggle are set up, and each one needs Background and
  /// Background/Checkmark.
  /// </summary>
  public static void SetupTogglesT(Transform theRoot, Sprite[] theSprites) {
    foreach (Transform theChild in theRoot) {
      if (theChild.GetComponent<Toggle>() != null) {
        theChild.Find("Background").GetComponent<Image>().sprite = theSprites[0];
        theChild.Find("Background/Checkmark").GetComponent<Image>().sprite = theSprites[1];
      }
    }
  }

}
