// The console example: the host's part that Unity plays for the game. It builds the game's scene in code
// (there is no scene file), loads it through the stand-in in stubs/, runs frames for each typed command and
// prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameHost
{
  /// <summary>
  /// Each name gives two AudioClipPlayer fields, its&lt;Name&gt;Clip and its&lt;Name&gt;Volume,
  /// which BuildScene fills with a clip named after the sound and a volume of 1.
  /// </summary>
  private static readonly string[] itsSoundNames = { "Cell", "Remove", "Start", "Clear", "Deadend", "Undo", "Redo", "Stop", "Opening" };

  /// <summary>
  /// These are made as buttons under GameUi in this order, and each starts not interactable.
  /// </summary>
  private static readonly string[] itsUiButtonNames = { "QuitButton", "HelpButton", "StartButton", "UndoButton", "UndoAllButton", "RedoButton", "RedoAllButton", "AudioButton", "WinSizeButton" };

  /// <summary>
  /// Each size names a toggle, such as Size1280x720, and the toggle that matches the current screen
  /// starts on.
  /// </summary>
  private static readonly Vector2[] itsScreenSizes = { new Vector2(960f, 540f), new Vector2(1280f, 720f), new Vector2(1920f, 1080f) };

  /// <summary>
  /// Every object Make builds, by name. A name made twice keeps the later object, so
  /// Find("Background") gives the last toggle's background, not the slider's.
  /// </summary>
  private readonly Dictionary<string, GameObject> itsObjects = new Dictionary<string, GameObject>();

  /// <summary>
  /// Creation order, read as draw order: an object later in this list is drawn over earlier ones,
  /// and CanPress uses this to decide what a cover hides.
  /// </summary>
  private readonly List<GameObject> itsDrawOrder = new List<GameObject>();

  /// <summary>
  /// The last printed version, volume and window texts, so PrintScreen shows each one again only
  /// when it changes.
  /// </summary>
  private readonly Dictionary<string, string> itsShownTexts = new Dictionary<string, string>();

  /// <summary>
  /// The path line's points from the last frame it was enabled, kept until PrintScreen prints and
  /// clears them.
  /// </summary>
  private string itsPath;

  private string itsResult;

  public GameHost(string thePrefsPath)
  {
    // The order matters: setting the prefs path reads the file before Load wakes the components,
    // and the play log is emptied so the opening screen lists only this scene's sounds.
    PlayerPrefs.FilePath = thePrefsPath;
    AudioSource.PlayLog.Clear();
    SceneRunner.Load(BuildScene());
    // Frames run until no coroutine is left, so Opening is the screen after the opening sequence
    // has finished.
    Opening = RunFrames();
  }

  /// <summary>
  /// The screen once the opening has run.
  /// </summary>
  public string Opening { get; }

  public bool HasEnded => Application.isQuitRequested;

  /// <summary>
  /// Throws KeyNotFoundException for a name that Make never built.
  /// </summary>
  public GameObject Find(string theName) => itsObjects[theName];

  /// <summary>
  /// Cells are found by child name: X 3, Y 12 gives 12*100+3 = 1203, so the name is GameCell_1203.
  /// </summary>
  public GameCellController Cell(int theX, int theY) => Find("GameField").transform.Find("GameCell_" + (theY * 100 + theX).ToString("D4")).GetComponent<GameCellController>();

  /// <summary>
  /// Runs one command (one frame of input, then frames until nothing waits) and gives the screen.
  /// </summary>
  public string Execute(string theCommand)
  {
    // An empty line has no words and falls to the default case, which lists the commands.
    string[] theWords = theCommand.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch ((0 < theWords.Length) ? theWords[0] : "") {
    case "click":
      // No frame runs while a panel is open, so the board keeps its state.
      if (Find("HelpPanel").activeSelf || Find("SettingPanel").activeSelf) {
        return "the board is covered by a panel\n";
      }
      // The fourth word is the mouse button, 0 when absent. Missing or non-numeric coordinates
      // make the index or Parse throw.
      int theButton = (3 < theWords.Length) ? int.Parse(theWords[3]) : 0;
      Input.mousePosition = new Vector3(int.Parse(theWords[1]), int.Parse(theWords[2]), 0f);
      // Pressing sets GetMouseButtonDown for exactly one frame. Releasing afterwards lets the next
      // click count as a new press.
      Input.SetMouseButton(theButton, true);
      Frame();
      Input.SetMouseButton(theButton, false);
      break;
    case "wheel":
      // The scroll lasts one frame, because Input.EndFrame resets it to zero.
      Input.mouseScrollDelta = new Vector2(0f, int.Parse(theWords[1]));
      Frame();
      break;
    case "press":
      GameObject theObject = itsObjects.GetValueOrDefault(theWords[1]);
      // An unknown name gives null and gets the same refusal as a covered or disabled control.
      if ((theObject == null) || !CanPress(theObject)) {
        return theWords[1] + " can't be pressed\n";
      }
      // The click goes straight to onClick rather than through the mouse. A toggle is only ever
      // turned on here, never off.
      theObject.GetComponent<Button>()?.onClick.Invoke();
      if (theObject.GetComponent<Toggle>() != null) {
        theObject.GetComponent<Toggle>().isOn = true;
      }
      Frame();
      break;
    case "slide":
      if (!CanPress(Find("AudioVolumeSlider"))) {
        return "the slider can't be moved\n";
      }
      // The held button sits at (-10,-10), outside the two board colliders, which are centred at
      // 6.5 with size 14 and so reach only from -0.5 to 13.5.
      Input.mousePosition = new Vector3(-10f, -10f, 0f);
      Input.SetMouseButton(0, true);
      Find("AudioVolumeSlider").GetComponent<Slider>().value = int.Parse(theWords[1]);
      Frame();
      Input.SetMouseButton(0, false);
      break;
    case "face":
      Find("GameProviders").GetComponent<FaceSpriteProvider>().SetFaceIndex(int.Parse(theWords[1]));
      break;
    default:
      return "commands: click X Y [B], wheel N, press NAME, slide V, face N\n";
    }
    return RunFrames();
  }

  /// <summary>
  /// Always runs at least one frame, then keeps going while any coroutine waits, and stops early if
  /// the game quits.
  /// </summary>
  private string RunFrames()
  {
    do {
      Frame();
    } while (SceneRunner.IsWaiting && !HasEnded);
    return PrintScreen();
  }

  private void Frame()
  {
    SceneRunner.Step();
    // The path and result are sampled after every frame, because later frames may hide them before
    // the screen is printed.
    LineRenderer theLine = Find("PathLine").GetComponent<LineRenderer>();
    if (theLine.enabled) {
      itsPath = string.Join(" ", Enumerable.Range(0, theLine.positionCount).Select(i => $"({theLine.GetPosition(i).x},{theLine.GetPosition(i).y})"));
    }
    if (Find("ResultDisplay").activeSelf) {
      // A result sprite with a positive rect.y reads as clear; any other reads as dead end.
      itsResult = (0f < Find("ResultDisplay").GetComponent<Image>().sprite.rect.y) ? "clear" : "dead end";
    }
  }

  /// <summary>
  /// A button or toggle can be pressed when it is shown, interactable and no guard or panel lies over it.
  /// </summary>
  private bool CanPress(GameObject theObject)
  {
    Selectable theSelectable = theObject.GetComponent<Selectable>();
    int theOrder = itsDrawOrder.IndexOf(theObject);
    // An object with no Selectable is never pressable. A cover blocks an object only when the
    // cover is active and was made after it. For example, UiGuard blocks the GameUi buttons made
    // before it, while the help page buttons, made after UiGuard and inside HelpPanel, stay
    // pressable while help is open.
    return (theSelectable != null) && theSelectable.interactable && theObject.activeInHierarchy
      && !new[] { "UiGuard", "HelpPanel", "SettingPanel" }.Any(theCover => Find(theCover).activeInHierarchy && (theOrder < itsDrawOrder.IndexOf(Find(theCover))));
  }

  private string PrintScreen()
  {
    var theText = new StringBuilder();
    void Line(string theLabel, string theValue)
    {
      if (!string.IsNullOrEmpty(theValue)) {
        theText.AppendLine(theLabel + ": " + theValue);
      }
    }
    void Changed(string theLabel, string theValue)
    {
      // The first call for a label compares against null, so any non-null text prints once.
      if (itsShownTexts.GetValueOrDefault(theLabel) != theValue) {
        itsShownTexts[theLabel] = theValue;
        Line(theLabel, theValue);
      }
    }
    Line("sounds", string.Join(" ", AudioSource.PlayLog));
    Line("path", itsPath);
    Line("result", itsResult);
    // Help takes precedence over settings. Because of activeInHierarchy, a settings subpanel
    // counts only while SettingPanel itself is shown.
    Line("panel", Find("HelpPanel").activeSelf ? "help page " + HelpPage()
      : Find("AudioSetting").activeInHierarchy ? "audio"
      : Find("WinSizeSetting").activeInHierarchy ? "window size" : null);
    Line("buttons", string.Join(" ", itsDrawOrder.Where(CanPress).Select(theObject => theObject.name)));
    Changed("version", Find("VersionText").GetComponent<TextMeshProUGUI>().text);
    Changed("volume", Find("VolumeText").GetComponent<TextMeshProUGUI>().text);
    Changed("window", UnityEngine.Screen.width + "x" + UnityEngine.Screen.height);
    // Sounds, path and result are reset so the next screen shows only what happened after this
    // one.
    AudioSource.PlayLog.Clear();
    itsPath = null;
    itsResult = null;
    // Column numbers 1 to 12, each over its cell's two-character slot, so the two-digit numbers
    // run together.
    theText.AppendLine("   1 2 3 4 5 6 7 8 9 101112");
    // Rows print from Y 12 down to 1, so a larger Y appears higher on screen.
    for (int theY = 12; 1 <= theY; theY--) {
      theText.Append($"{theY,2} ");
      for (int theX = 1; theX <= 12; theX++) {
        Transform theDisp = Cell(theX, theY).transform.Find("CellDisp");
        bool isShown = theDisp.gameObject.activeSelf;
        // A hidden cell prints '.' and a shown cell prints its face code. Either is followed by
        // '*' when the base colour's red is exactly 1, or by a space otherwise.
        theText.Append(isShown ? FaceCode(theDisp.Find("CellFace").GetComponent<SpriteRenderer>().sprite) : '.');
        theText.Append((isShown && (theDisp.Find("CellBase").GetComponent<SpriteRenderer>().color.r == 1f)) ? '*' : ' ');
      }
      theText.AppendLine();
    }
    if (HasEnded) {
      theText.AppendLine("the game has quit");
    }
    return theText.ToString();
  }

  /// <summary>
  /// The face's index among FaceSpriteProvider's 6x6 sprites, from where it is cut: 0-9A-Z.
  /// </summary>
  private static char FaceCode(Sprite theSprite)
  {
    // For example, a sprite cut at x 85, y 42.5 gives row 1, column 2, so index 1*6+2 = 8 and it
    // prints '8'. An index above 35 throws.
    int theIndex = (int)Math.Round(theSprite.rect.y / 42.5f) * 6 + (int)Math.Round(theSprite.rect.x / 42.5f);
    return "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[theIndex];
  }

  private int HelpPage()
  {
    Rect theRect = Find("HelpContent").GetComponent<Image>().sprite.rect;
    // The column comes from x and the row from y measured down from 554. For example, x 512, y 84
    // gives column 1, row 1, so page 1+2+1 = 4; x 0, y 554 gives page 1.
    return (int)(theRect.x / 512f) + 2 * (int)((554f - theRect.y) / 470f) + 1;
  }

  //--------------------------------------------------
  //    The scene, as Unity would load it
  //--------------------------------------------------

  private GameObject[] BuildScene()
  {
    // Set writes fields by reflection now, before Load, so each component already has them when
    // its Awake runs, as with fields Unity deserializes.
    GameObject theProviders = Make("GameProviders", null, typeof(GameSpriteProvider), typeof(FaceSpriteProvider), typeof(AudioSource), typeof(AudioClipPlayer));
    Set<GameSpriteProvider>("GameProviders", "itsBaseTexture", Blank(1024, 256));
    Set<FaceSpriteProvider>("GameProviders", "itsBaseTexture", new[] { Blank(256, 256), Blank(256, 256) });
    foreach (string theSound in itsSoundNames) {
      Set<AudioClipPlayer>("GameProviders", "its" + theSound + "Clip", new AudioClip { name = theSound });
      Set<AudioClipPlayer>("GameProviders", "its" + theSound + "Volume", 1f);
    }

    // The cell template is built and indexed but not returned as a root, so it is never woken or
    // run. GameFieldController receives it as itsCellPrefab.
    GameObject theCell = Make("GameCell", null, typeof(GameCellController));
    GameObject theDisp = Make("CellDisp", theCell, typeof(BoxCollider2D), typeof(MouseClickReceiver));
    Make("CellBase", theDisp, typeof(SpriteRenderer));
    Make("CellFace", theDisp, typeof(SpriteRenderer));

    GameObject theField = Make("GameField", null, typeof(GameFieldController), typeof(MouseWheelInput));
    // FieldGuard at z -1 lies in front of FieldBase at z 1. OverlapPointAll sorts by z, and the
    // dispatcher stops at a collider with no receiver, so an active guard swallows board clicks.
    MakeCollider("FieldBase", theField, 1f, typeof(SpriteRenderer), typeof(MouseClickReceiver));
    Make("PathLine", theField, typeof(LineRenderer), typeof(PathLineDisplay)).GetComponent<LineRenderer>().enabled = false;
    MakeCollider("FieldGuard", theField, -1f);

    GameObject theMaster = Make("GameMaster", null, typeof(GameMasterController), typeof(MouseClickDispatcher));

    GameObject theUi = Make("GameUi", null, typeof(GameUiSetup));
    Make("TitleImage", theUi, typeof(Image));
    foreach (string theName in itsUiButtonNames) {
      MakeButton(theName, theUi);
    }
    Make("VersionText", theUi, typeof(TextMeshProUGUI), typeof(AppVersion));
    Set<AppVersion>("VersionText", "itsPrefix", "Ver. ");
    // Made after the buttons, so when it is shown CanPress treats it as covering them.
    Make("UiGuard", theUi, typeof(Image));

    GameObject theResult = Make("ResultAction", null, typeof(ResultAction));
    Set<ResultAction>("ResultAction", "itsBaseTexture", Blank(256, 256));
    Make("ResultDisplay", theResult, typeof(Image)).SetActive(false);

    GameObject theHelp = Make("Help", null, typeof(HelpManager), typeof(UiTabButton));
    GameObject theHelpPanel = Make("HelpPanel", theHelp, typeof(Image));
    foreach (string theName in new[] { "HelpFrame", "HelpContent", "HelpLabel", "PageLabel1", "PageLabel2", "PageLabel3", "PageLabel4" }) {
      Make(theName, theHelpPanel, typeof(Image));
    }
    // Page buttons 2 to 4 start interactable and button 1 does not, the same state SelectTab(0)
    // would leave.
    Button[] thePageButtons = Enumerable.Range(1, 4).Select(i => MakeButton("PageButton" + i, theHelpPanel).GetComponent<Button>()).ToArray();
    thePageButtons[1].interactable = thePageButtons[2].interactable = thePageButtons[3].interactable = true;
    MakeButton("CloseButton", theHelpPanel);
    Set<HelpManager>("Help", "itsAlphaTexture", Blank(1024, 1024));
    Set<HelpManager>("Help", "itsCloseButton", Find("CloseButton").GetComponent<UiButtonSwitcher>());
    Set<UiTabButton>("Help", "itsTabButtons", thePageButtons);
    theHelpPanel.SetActive(false);

    GameObject theSetting = Make("Setting", null, typeof(SettingManager), typeof(AudioVolumeManager), typeof(AudioSource), typeof(LoopAudio), typeof(AudioVolumeSettingSd), typeof(ScreenSizeSelectorTg));
    GameObject theSettingPanel = Make("SettingPanel", theSetting, typeof(Image));
    GameObject theAudio = Make("AudioSetting", theSettingPanel, typeof(Image));
    Make("AudioLabel", theAudio, typeof(Image));
    GameObject theSlider = Make("AudioVolumeSlider", theAudio, typeof(Slider));
    Make("Background", theSlider, typeof(Image));
    // Nested under Fill Area and Handle Slide Area, the paths that UiSpriteUtil.SetupSliderT looks
    // up.
    Make("Fill", Make("Fill Area", theSlider), typeof(Image));
    Make("Handle", Make("Handle Slide Area", theSlider), typeof(Image));
    MakeButton("CloseButtonA", theAudio);
    Make("VolumeText", theAudio, typeof(TextMeshProUGUI));
    GameObject theWinSize = Make("WinSizeSetting", theSettingPanel, typeof(Image));
    Make("WinSizeLabel", theWinSize, typeof(Image));
    MakeButton("CloseButtonW", theWinSize);
    Toggle[] theToggles = itsScreenSizes.Select(theSize => Make("Size" + theSize.x + "x" + theSize.y, theWinSize, typeof(Toggle)).GetComponent<Toggle>()).ToArray();
    foreach (Toggle theToggle in theToggles) {
      // A Background with a Checkmark inside it, the children UiSpriteUtil.SetupTogglesT expects
      // under each toggle.
      Make("Checkmark", Make("Background", theToggle.gameObject, typeof(Image)), typeof(Image));
      theToggle.isOn = (theToggle.gameObject.name == "Size" + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height);
    }
    Set<SettingManager>("Setting", "itsCloseButton", new[] { Find("CloseButtonA").GetComponent<UiButtonSwitcher>(), Find("CloseButtonW").GetComponent<UiButtonSwitcher>() });
    Set<AudioVolumeManager>("Setting", "itsPrefsKey", "UserPrefs_AudioVolume");
    Set<AudioVolumeManager>("Setting", "itsDefaultPosition", 800);
    theSetting.GetComponent<AudioSource>().clip = new AudioClip { name = "AudioTest" };
    Set<AudioVolumeSettingSd>("Setting", "itsAudioVolumeSlider", theSlider.GetComponent<Slider>());
    Set<AudioVolumeSettingSd>("Setting", "itsAudioVolumeDisplayTMP", Find("VolumeText").GetComponent<TextMeshProUGUI>());
    Set<ScreenSizeSelectorTg>("Setting", "itsToggles", theToggles);
    Set<ScreenSizeSelectorTg>("Setting", "itsScreenSizes", itsScreenSizes);
    theAudio.SetActive(false);
    theWinSize.SetActive(false);
    theSettingPanel.SetActive(false);

    GameObject theFader = Make("Fader", null, typeof(Image), typeof(FaderSpriteSetup), typeof(GlobalFader));

    GameFieldController theFieldController = theField.GetComponent<GameFieldController>();
    GameMasterController theMasterController = theMaster.GetComponent<GameMasterController>();
    Set<GameFieldController>("GameField", "itsCellPrefab", theCell);
    Set<GameFieldController>("GameField", "itsPathLine", Find("PathLine").GetComponent<PathLineDisplay>());
    Set<GameFieldController>("GameField", "itsFieldGuard", Find("FieldGuard"));
    Set<GameFieldController>("GameField", "itsUiGuard", Find("UiGuard"));
    Set<GameFieldController>("GameField", "itsBaseReceiver", Find("FieldBase").GetComponent<MouseClickReceiver>());
    Set<GameFieldController>("GameField", "itsResultAction", theResult.GetComponent<ResultAction>());
    foreach (string theName in new[] { "Start", "Undo", "UndoAll", "Redo", "RedoAll" }) {
      Set<GameFieldController>("GameField", "its" + theName + "Button", Find(theName + "Button").GetComponent<UiButtonSwitcher>());
    }
    Set<GameMasterController>("GameMaster", "itsGameField", theFieldController);
    foreach (string theName in new[] { "Quit", "Help", "Audio", "WinSize" }) {
      Set<GameMasterController>("GameMaster", "its" + theName + "Button", Find(theName + "Button").GetComponent<UiButtonSwitcher>());
    }

    OnClick("StartButton", theFieldController.CommangStart);
    OnClick("UndoButton", theFieldController.CommandUndo);
    OnClick("UndoAllButton", theFieldController.CommandUndoAll);
    OnClick("RedoButton", theFieldController.CommandRedo);
    OnClick("RedoAllButton", theFieldController.CommandRedoAll);
    OnClick("QuitButton", theMasterController.CommandQuit);
    OnClick("HelpButton", theHelp.GetComponent<HelpManager>().OpenHelp);
    OnClick("CloseButton", theHelp.GetComponent<HelpManager>().CloseHelp);
    for (int i = 0; i < 4; i++) {
      // The loop index is copied so each listener keeps its own page; capturing i directly would
      // give every listener 4.
      int thePage = i;
      thePageButtons[i].onClick.AddListener(() => theHelp.GetComponent<UiTabButton>().SelectTab(thePage));
    }
    OnClick("AudioButton", () => theSetting.GetComponent<SettingManager>().OpenSetting(0));
    OnClick("WinSizeButton", () => theSetting.GetComponent<SettingManager>().OpenSetting(1));
    OnClick("CloseButtonA", theSetting.GetComponent<SettingManager>().CloseSetting);
    OnClick("CloseButtonW", theSetting.GetComponent<SettingManager>().CloseSetting);
    theSlider.GetComponent<Slider>().onValueChanged.AddListener(theSetting.GetComponent<AudioVolumeSettingSd>().ChangeAudioVolume);

    // The roots are listed in the order Load wakes them, so Awake runs for the providers first and
    // the fader last.
    return new[] { theProviders, theField, theMaster, theUi, theResult, theHelp, theSetting, theFader };
  }

  private GameObject Make(string theName, GameObject theParent, params Type[] theTypes)
  {
    var theObject = new GameObject(theName);
    theObject.transform.SetParent(theParent?.transform);
    foreach (Type theType in theTypes) {
      theObject.AddComponent(theType);
    }
    // A repeated name replaces the dictionary entry, but both objects stay in the draw order.
    itsObjects[theName] = theObject;
    itsDrawOrder.Add(theObject);
    return theObject;
  }

  private GameObject MakeButton(string theName, GameObject theParent)
  {
    GameObject theButton = Make(theName, theParent, typeof(Image), typeof(Button), typeof(UiButtonSwitcher));
    theButton.GetComponent<Button>().interactable = false;
    return theButton;
  }

  /// <summary>
  /// A 14x14 collider over the board at depth theZ (the nearer, the smaller).
  /// </summary>
  private void MakeCollider(string theName, GameObject theParent, float theZ, params Type[] theTypes)
  {
    // The collider is added after any other types. Centred at (6.5,6.5) with size 14, it spans
    // -0.5 to 13.5 on both axes.
    GameObject theObject = Make(theName, theParent, theTypes.Append(typeof(BoxCollider2D)).ToArray());
    theObject.transform.localPosition = new Vector3(6.5f, 6.5f, theZ);
    theObject.GetComponent<BoxCollider2D>().size = new Vector2(14f, 14f);
  }

  private void OnClick(string theName, UnityAction theAction)
  {
    Find(theName).GetComponent<Button>().onClick.AddListener(theAction);
  }

  /// <summary>
  /// Sets a serialized field, as Unity does when it loads the scene.
  /// </summary>
  private void Set<T>(string theObjectName, string theField, object theValue)
  {
    T theComponent = Find(theObjectName).GetComponent<T>();
    // GetField looks on T itself. An unknown field name gives null, and SetValue on null throws.
    typeof(T).GetField(theField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(theComponent, theValue);
  }

  private static Texture2D Blank(int theWidth, int theHeight) => new Texture2D(theWidth, theHeight, TextureFormat.RGBA32, false);
}
