/*
 * Opens and closes a settings panel with two sub-panels: audio volume (type 0) and window size
 * (type 1). Awake applies atlas sprites to the panel pieces and finds the two setting components
 * on this object. OpenSetting records the type and enables that sub-panel, its controls and its
 * close button. CloseSetting reverses those steps for the recorded type and resets it to -1, so it
 * must follow a matching OpenSetting.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingManager : MonoBehaviour {

  /// <summary>
  /// Indexed by setting type: slot 0 is the audio close button and slot 1 the window-size one.
  /// </summary>
  [SerializeField]
  private UiButtonSwitcher[] itsCloseButton = new UiButtonSwitcher[2];

  private GameObject itsPanel;

  private GameObject[] itsSubPanel = new GameObject[2];

  /// <summary>
  /// -1 means closed; the value indexes the arrays, so only 0 or 1 is valid while a panel is open.
  /// </summary>
  private int itsSettingType = -1;

  private AudioVolumeSettingSd itsAudioVolumeSetting;

  private ScreenSizeSelectorTg itsWinSizeSelector;

  private void Awake() {

    Sprite[] theButtonSprites = GameSpriteProvider.GetButton();
    Sprite theUiFrameSprite = GameSpriteProvider.GetUiFrame();

    Transform theRoot = transform.Find("SettingPanel");
    Transform theAudioRoot = theRoot.Find("AudioSetting");
    Transform theWinSizeRoot = theRoot.Find("WinSizeSetting");

    itsPanel = theRoot.gameObject;
    itsSubPanel[0] = theAudioRoot.gameObject;
    itsSubPanel[1] = theWinSizeRoot.gameObject;

    theRoot.GetComponent<Image>().sprite = GameSpriteProvider.GetPlane();

    theAudioRoot.GetComponent<Image>().sprite = theUiFrameSprite;
    theAudioRoot.Find("AudioLabel").GetComponent<Image>().sprite = GameSpriteProvider.GetAudioLabel();
    UiSpriteUtil.SetupSliderT(theAudioRoot.Find("AudioVolumeSlider"), GameSpriteProvider.GetSlider());
    UiSpriteUtil.SetupButtonS(theAudioRoot.Find("CloseButtonA"), theButtonSprites, 32);

    theWinSizeRoot.GetComponent<Image>().sprite = theUiFrameSprite;
    theWinSizeRoot.Find("WinSizeLabel").GetComponent<Image>().sprite = GameSpriteProvider.GetWinSizeLabel();
    UiSpriteUtil.SetupButtonS(theWinSizeRoot.Find("CloseButtonW"), theButtonSprites, 32);
    UiSpriteUtil.SetupTogglesT(theWinSizeRoot, GameSpriteProvider.GetToggle());

    itsAudioVolumeSetting = GetComponent<AudioVolumeSettingSd>();
    itsWinSizeSelector = GetComponent<ScreenSizeSelectorTg>();

  }

  public void OpenSetting(int theType) {
    itsSettingType = theType;
    itsPanel.SetActive(true);
    // theType must be 0 or 1, the only indices itsSubPanel and itsCloseButton hold.
    itsSubPanel[itsSettingType].SetActive(true);
    switch (itsSettingType) {
    case 0:
      itsAudioVolumeSetting.SetOperationAvail(true);
      break;
    case 1:
      itsWinSizeSelector.SetOperationAvail(true);
      break;
    }
    // The close button is enabled last, after the sub-panel's controls are live.
    itsCloseButton[itsSettingType].SetInteractable(true);
  }

  public void CloseSetting() {
    // The close button and controls are disabled before the panel hides.
    itsCloseButton[itsSettingType].SetInteractable(false);
    switch (itsSettingType) {
    case 0:
      itsAudioVolumeSetting.SetOperationAvail(false);
      break;
    case 1:
      itsWinSizeSelector.SetOperationAvail(false);
      break;
    }
    itsPanel.SetActive(false);
    itsSubPanel[itsSettingType].SetActive(false);
    itsSettingType = -1;
  }

}
