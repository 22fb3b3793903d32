/*
 * Turns a grayscale mask into a white texture whose alpha is the inverse of the mask's red
 * channel. For example, red 0 gives alpha 255 and red 200 gives alpha 55. The source texture must
 * be readable for GetPixels32.
 */
using UnityEngine;

public class AlphaTextureUtil {

  public static Texture2D MakeWhiteTexture(Texture2D theAlphaTexture) {
    Texture2D theTexture = new Texture2D(theAlphaTexture.width, theAlphaTexture.height, TextureFormat.RGBA32, false);
    Color32[] theColors = theAlphaTexture.GetPixels32();
    int theLength = theColors.Length;
    Color32 theColor = new Color32(255, 255, 255, 255);
    for (int i = 0; i < theLength; i++) {
      theColor.a = (byte)(255 - theColors[i].r);
      theColors[i] = theColor;
    }
    theTexture.SetPixels32(theColors);
    theTexture.Apply();
    return theTexture;
  }

}
