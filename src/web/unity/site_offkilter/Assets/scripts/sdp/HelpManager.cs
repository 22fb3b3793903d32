/*
 * Shows a four-page help panel behind fade transitions. Awake dresses the panel's frame and
 * buttons with shared atlas sprites and registers PageMove with the tab component. The page images
 * are built lazily on the first open from an alpha-mask texture, which is then released. Opening
 * fades out, builds the sprites if needed, shows the panel and fades in, and only then enables the
 * close button. Closing disables the close button before fading out and hiding the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpManager : MonoBehaviour {

  [SerializeField]
  private Texture2D itsAlphaTexture;

  [SerializeField]
  private UiButtonSwitcher itsCloseButton;

  private GameObject itsPanel;

  private Image itsContent;

  /// <summary>
  /// Null until the first OpenHelp; PageMove checks it, so tab changes before then only record the
  /// page.
  /// </summary>
  private Sprite[] itsHelpContents;
  
  private int itsCurrentPage;

  private void Awake() {

    Transform theRoot = transform.Find("HelpPanel");
    Sprite[] theTabButtonSprites = GameSpriteProvider.GetTabFrame();

    itsPanel = theRoot.gameObject;
    theRoot.GetComponent<Image>().sprite = GameSpriteProvider.GetPlane();
    theRoot.Find("HelpFrame").GetComponent<Image>().sprite = GameSpriteProvider.GetUiFrame();
    UiSpriteUtil.SetupButtonS(theRoot.Find("PageButton1"), theTabButtonSprites, 0);
    UiSpriteUtil.SetupButtonS(theRoot.Find("PageButton2"), theTabButtonSprites, 0);
    UiSpriteUtil.SetupButtonS(theRoot.Find("PageButton3"), theTabButtonSprites, 0);
    UiSpriteUtil.SetupButtonS(theRoot.Find("PageButton4"), theTabButtonSprites, 0);
    UiSpriteUtil.SetupButtonS(theRoot.Find("CloseButton"), GameSpriteProvider.GetButton(), 32);
    itsContent = theRoot.Find("HelpContent").GetComponent<Image>();

    GetComponent<UiTabButton>().SetDelegate(PageMove);

  }

  private void PageMove(int thePage) {
    itsCurrentPage = thePage;
    // A page chosen before the sprites exist is kept in itsCurrentPage and applied at the end of
    // MakeSprites.
    if (itsHelpContents != null) {
      itsContent.sprite = itsHelpContents[thePage];
    }
  }

  private void MakeSprites() {

    Texture2D theTexture;
    Vector2 thePivot = new Vector2(0.5f, 0.5f);
    float thePixelUnit = 100f;
    SpriteMeshType theMeshType = SpriteMeshType.FullRect;

    itsHelpContents = new Sprite[4];
    theTexture = AlphaTextureUtil.MakeWhiteTexture(itsAlphaTexture);
    // With the field cleared, MakeSprites must run only once; OpenHelpStep1 ensures this through
    // its null check on itsHelpContents.
    itsAlphaTexture = null;

    Rect theRect;
    for (int i = 0; i < 2; i++) {
      for (int j = 0; j < 2; j++) {
        // Pages are laid out two by two: i picks the column, j the row, and the index is j*2+i.
        // For example, i=1 and j=0 give rect (512, 554, 512, 470) as page 1, while j=1 drops y to
        // 84 for the lower row.
        int theIndex = j * 2 + i;
        theRect = new Rect(i * 512, 554 - j * 470, 512f, 470);
        itsHelpContents[theIndex] = Sprite.Create(theTexture, theRect, thePivot, thePixelUnit, 0, theMeshType);
      }
    }
    itsContent.sprite = itsHelpContents[itsCurrentPage];

    Transform theRoot = transform.Find("HelpPanel");

    // The labels run along the texture's bottom strip: the title starts at x=514, and four
    // 120-pixel page labels sit 128 pixels apart from x=4.
    theRect = new Rect(514f, 2f, 508f, 60f);
    theRoot.Find("HelpLabel").GetComponent<Image>().sprite = Sprite.Create(theTexture, theRect, thePivot, thePixelUnit, 0, theMeshType);

    theRect = new Rect(4f, 2f, 120f, 60f);
    theRoot.Find("PageLabel1").GetComponent<Image>().sprite = Sprite.Create(theTexture, theRect, thePivot, thePixelUnit, 0, theMeshType);

    theRect = new Rect(132f, 2f, 120f, 60f);
    theRoot.Find("PageLabel2").GetComponent<Image>().sprite = Sprite.Create(theTexture, theRect, thePivot, thePixelUnit, 0, theMeshType);

    theRect = new Rect(260f, 2f, 120f, 60f);
    theRoot.Find("PageLabel3").GetComponent<Image>().sprite = Sprite.Create(theTexture, theRect, thePivot, thePixelUnit, 0, theMeshType);

    theRect = new Rect(388f, 2f, 120f, 60f);
    theRoot.Find("PageLabel4").GetComponent<Image>().sprite = Sprite.Create(theTexture, theRect, thePivot, thePixelUnit, 0, theMeshType);

  }

  public void OpenHelp() {
    // Step 1 runs as the fader's callback once the screen is covered, so the panel switch happens
    // out of sight.
    GlobalFader.FadeOut(itsFadeTime, itsFadeColor, OpenHelpStep1);
  }

  private void OpenHelpStep1() {
    if (itsHelpContents == null) {
      MakeSprites();
    }
    itsPanel.SetActive(true);
    GlobalFader.FadeIn(itsFadeTime, OpenHelpStep2);
  }

  private void OpenHelpStep2() {
    itsCloseButton.SetInteractable(true);
  }

  public void CloseHelp() {
    itsCloseButton.SetInteractable(false);
    GlobalFader.FadeOut(itsFadeTime, itsFadeColor, CloseHelpStep1);
  }

  private void CloseHelpStep1() {
    itsPanel.SetActive(false);
    // The null callback means nothing follows the fade-in on close.
    GlobalFader.FadeIn(itsFadeTime, null);
  }

  private readonly float itsFadeTime = 0.25f;

  private readonly Color itsFadeColor = new Color(0f, 0.33333f, 0f, 1f);

}
