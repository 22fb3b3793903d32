/*
 * Dresses the main game UI with atlas sprites by looking up fixed child names under this
 * transform, then destroys itself. It needs GameSpriteProvider's Awake to have run first. If the
 * TitleImage or UiGuard child is renamed, Find returns null and GetComponent throws.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUiSetup : MonoBehaviour {

  private void Awake() {

    Transform theRoot = transform;

    Sprite[] theButtonSprites = GameSpriteProvider.GetButton();

    theRoot.Find("TitleImage").GetComponent<Image>().sprite = GameSpriteProvider.GetTitle();

    theRoot.Find("UiGuard").GetComponent<Image>().sprite = GameSpriteProvider.GetPlane();

    UiSpriteUtil.SetupButtonS(theRoot.Find("QuitButton"), theButtonSprites, 0);
    UiSpriteUtil.SetupButtonS(theRoot.Find("HelpButton"), theButtonSprites, 4);
    UiSpriteUtil.SetupButtonS(theRoot.Find("StartButton"), theButtonSprites, 8);
    UiSpriteUtil.SetupButtonS(theRoot.Find("UndoButton"), theButtonSprites, 12);
    UiSpriteUtil.SetupButtonS(theRoot.Find("UndoAllButton"), theButtonSprites, 16);
    // The redo buttons reuse the undo sprite columns (offsets 12 and 16).
    UiSpriteUtil.SetupButtonS(theRoot.Find("RedoButton"), theButtonSprites, 12);
    UiSpriteUtil.SetupButtonS(theRoot.Find("RedoAllButton"), theButtonSprites, 16);
    UiSpriteUtil.SetupButtonS(theRoot.Find("AudioButton"), theButtonSprites, 24);
    UiSpriteUtil.SetupButtonS(theRoot.Find("WinSizeButton"), theButtonSprites, 28);

    Destroy(this);

  }

}
