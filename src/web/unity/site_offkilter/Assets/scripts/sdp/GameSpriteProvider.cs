/*
 * Slices one atlas texture into every UI sprite the game uses and hands them out through static
 * getters. All sprites are built in Awake and kept in static fields, so the getters return null
 * until this Awake has run. Setup scripts such as GameUiSetup and HelpManager call the getters
 * from their own Awake, which relies on this Awake running first. Most sprites use 200 pixels per
 * unit; the cell and base sprites use 80.
 */
using UnityEngine;

public class GameSpriteProvider : MonoBehaviour {

  [SerializeField]
  private Texture2D itsBaseTexture;

  /// <summary>
  /// Nine columns by four states, indexed column*4+state; this layout matches the offsets (0, 4, 8,
  /// …) that setup scripts pass to UiSpriteUtil.SetupButtonS.
  /// </summary>
  private static Sprite[] itsButtonSprites = new Sprite[9 * 4];

  private static Sprite[] itsTabFrameSprites = new Sprite[5];

  private static Sprite[] itsSliderSprites = new Sprite[3];

  private static Sprite[] itsToggleSprites = new Sprite[2];

  private static Sprite itsUiFrameSprite;

  private static Sprite itsWinSizeLabelSprite;

  private static Sprite itsAudioLabelSprite;

  private static Sprite itsTitleSprite;

  private static Sprite itsPlaneSprite;

  private static Sprite itsCellSprite;

  private static Sprite itsBaseSprite;

  private void Awake() {

    Vector2 thePivot = new Vector2(0.5f, 0.5f);
    // A 12-pixel border on each side for nine-slice stretching, passed only for the tab frame,
    // slider, UI frame, plane and base sprites.
    Vector4 theBorder = new Vector4(12f, 12f, 12f, 12f);
    float thePixelUnit = 200f;
    float theCellPixelUnit = 80f;
    uint theMeshExtrude = 0;
    SpriteMeshType theMeshType = SpriteMeshType.FullRect;

    // Each 60-pixel button image sits in a 64-pixel slot with a 2-pixel margin.
    Rect theRect = new Rect(2f, 2f, 60f, 60f);
    for (int i = 0; i < 9; i++) {
      theRect.x = 450 + i * 64;
      for (int j = 0; j < 4; j++) {
        // For example, column i=1 and state j=2 read rect (514, 66, 60, 60) into slot 6; state
        // rows step downward from y=194.
        theRect.y = 194 - j * 64;
        itsButtonSprites[i * 4 + j] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelUnit, theMeshExtrude, theMeshType);
      }
    }

    theRect.width = 28f;
    theRect.height = 28f;
    theRect.y = 42f;
    for (int i = 0; i < 5; i++) {
      // Five tab frames sit in one row at y=42, 32 pixels apart, starting at x=290.
      theRect.x = 290 + i * 32;
      itsTabFrameSprites[i] = Sprite.Create(itsBaseTexture, theRect, thePivot, thePixelUnit, theMeshExtrude, theMeshType, theBorder);
    }

    itsSliderSprites[0] = Sprite.Create(itsBaseTexture, new Rect(290f, 2f, 36f, 36f), thePivot, thePixelUnit, theMeshExtrude, theMeshType, theBorder);
    // The first two slider slots hold the same sprite instance.
    itsSliderSprites[1] = itsSliderSprites[0];
    itsSliderSprites[2] = Sprite.Create(itsBaseTexture, new Rect(332f, 4f, 32f, 32f), thePivot, thePixelUnit, theMeshExtrude, theMeshType);

    itsToggleSprites[0] = Sprite.Create(itsBaseTexture, new Rect(372f, 4f, 32f, 32f), thePivot, thePixelUnit, theMeshExtrude, theMeshType);
    itsToggleSprites[1] = Sprite.Create(itsBaseTexture, new Rect(420f, 12f, 16f, 16f), thePivot, thePixelUnit, theMeshExtrude, theMeshType);

    itsUiFrameSprite = Sprite.Create(itsBaseTexture, new Rect(258f, 42f, 28f, 28f), thePivot, thePixelUnit, theMeshExtrude, theMeshType, theBorder);

    itsWinSizeLabelSprite = Sprite.Create(itsBaseTexture, new Rect(66f, 98f, 220f, 28f), thePivot, thePixelUnit, theMeshExtrude, theMeshType);
    itsAudioLabelSprite = Sprite.Create(itsBaseTexture, new Rect(2f, 98f, 60f, 28f), thePivot, thePixelUnit, theMeshExtrude, theMeshType);
    itsTitleSprite = Sprite.Create(itsBaseTexture, new Rect(2f, 130f, 348f, 124f), thePivot, thePixelUnit, theMeshExtrude, theMeshType);
    itsPlaneSprite = Sprite.Create(itsBaseTexture, new Rect(258f, 2f, 28f, 28f), thePivot, thePixelUnit, theMeshExtrude, theMeshType, theBorder);

    itsCellSprite = Sprite.Create(itsBaseTexture, new Rect(2f, 2f, 80f, 80f), thePivot, theCellPixelUnit, theMeshExtrude, theMeshType);
    // Same atlas region as the plane sprite but at 80 pixels per unit, so it draws 2.5 times
    // larger than the plane does at 200.
    itsBaseSprite = Sprite.Create(itsBaseTexture, new Rect(258f, 2f, 28f, 28f), thePivot, theCellPixelUnit, theMeshExtrude, theMeshType, theBorder);

  }

  public static Sprite[] GetButton() {
    return itsButtonSprites;
  }

  public static Sprite[] GetTabFrame() {
    return itsTabFrameSprites;
  }

  public static Sprite[] GetSlider() {
    return itsSliderSprites;
  }

  public static Sprite[] GetToggle() {
    return itsToggleSprites;
  }

  public static Sprite GetUiFrame() {
    return itsUiFrameSprite;
  }

  public static Sprite GetWinSizeLabel() {
    return itsWinSizeLabelSprite;
  }

  public static Sprite GetAudioLabel() {
    return itsAudioLabelSprite;
  }

  public static Sprite GetTitle() {
    return itsTitleSprite;
  }

  public static Sprite GetPlane() {
    return itsPlaneSprite;
  }

  public static Sprite GetCell() {
    return itsCellSprite;
  }

  public static Sprite GetBase() {
    return itsBaseSprite;
  }

}
