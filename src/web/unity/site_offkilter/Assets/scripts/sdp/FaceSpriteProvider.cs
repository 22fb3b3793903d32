/*
 * Cuts one of several inspector-assigned textures into a 6 by 6 grid of sprites and shares them
 * through one static array. SetFaceIndex picks another texture and rebuilds the grid in that same
 * array, so callers holding the array from GetFaceSprites see the new sprites.
 */
using UnityEngine;

public class FaceSpriteProvider : MonoBehaviour {

  [SerializeField]
  private Texture2D[] itsBaseTexture;

  /// <summary>
  /// Holds 36 sprites at index row*6+column; rows count upward from the texture's bottom edge,
  /// since Rect y is measured from the bottom.
  /// </summary>
  private static Sprite[] itsFaceSprites = new Sprite[6 * 6];

  /// <summary>
  /// Static and starting at 1, so itsBaseTexture needs at least two entries, and the choice is
  /// shared across instances.
  /// </summary>
  private static int itsFaceIndex = 1;

  private void Awake() {
    MakeSprites();
  }

  private void MakeSprites() {
    Texture2D theTexture = itsBaseTexture[itsFaceIndex];
    Vector2 thePivot = new Vector2(0.5f, 0.5f);
    float thePixelUnit = 80f;
    uint theMeshExtrude = 0;
    SpriteMeshType theMeshType = SpriteMeshType.FullRect;
    // Each cell is 42.5 pixels square, and six cells span 255 pixels. For example, i=2 and j=3
    // give a rect origin of (127.5, 85) in slot 15.
    Rect theRect = new Rect(0f, 0f, 42.5f, 42.5f);
    for (int i = 0; i < 6; i++) {
      theRect.y = i * 42.5f;
      for (int j = 0; j < 6; j++) {
        theRect.x = j * 42.5f;
        itsFaceSprites[i * 6 + j] = Sprite.Create(theTexture, theRect, thePivot, thePixelUnit, theMeshExtrude, theMeshType);
      }
    }
  }

  public void SetFaceIndex(int theValue) {
    // Out-of-range or unchanged indices are ignored, so sprites are rebuilt only on a real change.
    if ((0 <= theValue) && (theValue < itsBaseTexture.Length) && (theValue != itsFaceIndex)) {
      itsFaceIndex = theValue;
      MakeSprites();
    }
  }

  public int RefFaceIndex() {
    return itsFaceIndex;
  }

  public int RefFaceCount() {
    // Returns the sprite count (36), not the number of textures.
    return itsFaceSprites.Length;
  }

  public static Sprite[] GetFaceSprites() {
    return itsFaceSprites;
  }

}
