/*
 * Shows a clear or dead-end banner with its matching sound, then fades it away. Both banners are
 * cut from one texture in Awake. ShowResult picks the sprite and sound and starts ResultSequence.
 * ResultSequence holds the banner fully opaque for one second, lowers alpha by 2 per second (about
 * half a second in all), then hides the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResultAction : MonoBehaviour {

  [SerializeField]
  private Texture2D itsBaseTexture;

  private GameObject itsResultObject;

  private Image itsResultImage;
  
  private Sprite itsClearSprite;

  private Sprite itsDeadendSprite;

  private void Awake() {
    itsResultObject = transform.Find("ResultDisplay").gameObject;
    itsResultImage = itsResultObject.GetComponent<Image>();
    Vector2 thePivot = new Vector2(0.5f, 0.5f);
    float thePixelUnit = 100f;
    uint theMeshExtrude = 0;
    SpriteMeshType theMeshType = SpriteMeshType.FullRect;
    // Within one 256 by 256 region, the upper half is the clear banner and the lower half the
    // dead-end one.
    itsClearSprite = Sprite.Create(itsBaseTexture, new Rect(0f, 128f, 256f, 128f), thePivot, thePixelUnit, theMeshExtrude, theMeshType);
    itsDeadendSprite = Sprite.Create(itsBaseTexture, new Rect(0f, 0f, 256f, 128f), thePivot, thePixelUnit, theMeshExtrude, theMeshType);
  }

  public void ShowResult(bool theClearFlag) {
    if (theClearFlag) {
      AudioClipPlayer.PlayClear();
      itsResultImage.sprite = itsClearSprite;
      StartCoroutine(ResultSequence());
    }
    else {
      AudioClipPlayer.PlayDeadend();
      itsResultImage.sprite = itsDeadendSprite;
      StartCoroutine(ResultSequence());
    }
  }

  private IEnumerator ResultSequence() {
    Color theColor = new Color(1f, 1f, 1f, 1f);
    float theAlpha = 1f;
    // Alpha is reset to full at the start, because the previous run left it at zero.
    itsResultImage.color = theColor;
    itsResultObject.SetActive(true);
    yield return new WaitForSeconds(1f);
    while (0f < theAlpha) {
      // For example, at 60 frames per second alpha drops about 0.033 per frame and reaches zero
      // after roughly 30 frames.
      theAlpha -= 2f * Time.deltaTime;
      if (0f < theAlpha) {
        theColor.a = theAlpha;
      }
      else {
        // Clamping keeps alpha from going negative on the last frame.
        theColor.a = 0f;
      }
      itsResultImage.color = theColor;
      yield return null;
    }
    itsResultObject.SetActive(false);
  }

}
