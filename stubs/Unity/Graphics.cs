// A stand-in for the Unity engine, not Unity: textures, sprites, renderers, colliders and audio.
// Nothing is drawn or sounded: the host reads the state, and each played clip is logged by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  /// <summary>
  /// Texture pixels sit in a managed array, sprites keep only their texture and rect, and renderers
  /// and colliders are bare fields.
  /// </summary>
  public enum TextureFormat
  {
    RGBA32,
  }

  public enum SpriteMeshType
  {
    FullRect,
  }

  public class Texture2D : Object
  {
    private Color32[] itsPixels;

    public Texture2D(int theWidth, int theHeight, TextureFormat theFormat, bool theMipChain)
    {
      width = theWidth;
      height = theHeight;
      itsPixels = new Color32[theWidth * theHeight];
    }

    public int width { get; }

    public int height { get; }

    public Color32[] GetPixels32() => (Color32[])itsPixels.Clone();

    public void SetPixels32(Color32[] thePixels)
    {
      itsPixels = (Color32[])thePixels.Clone();
    }

    public void Apply()
    {
    }
  }

  public class Sprite : Object
  {
    public Texture2D texture { get; private set; }

    public Rect rect { get; private set; }

    public static Sprite Create(Texture2D theTexture, Rect theRect, Vector2 thePivot, float thePixelsPerUnit, uint theExtrude, SpriteMeshType theMeshType, Vector4 theBorder = default)
    {
      return new Sprite { texture = theTexture, rect = theRect };
    }
  }

  public class SpriteRenderer : Behaviour
  {
    public Sprite sprite;

    public Color color = new Color(1f, 1f, 1f);

    public Vector2 size;
  }

  public class LineRenderer : Behaviour
  {
    private Vector3[] itsPositions = new Vector3[0];

    public int positionCount
    {
      get => itsPositions.Length;
      set => Array.Resize(ref itsPositions, value);
    }

    public void SetPosition(int theIndex, Vector3 thePosition)
    {
      itsPositions[theIndex] = thePosition;
    }

    public Vector3 GetPosition(int theIndex) => itsPositions[theIndex];
  }

  public class Collider2D : Behaviour
  {
  }

  public class BoxCollider2D : Collider2D
  {
    public Vector2 size = new Vector2(1f, 1f);
  }

  public class AudioClip : Object
  {
  }

  public class AudioSource : Behaviour
  {
    /// <summary>
    /// The names of the clips played, for the host to show and clear.
    /// </summary>
    public static List<string> PlayLog = new List<string>();

    public AudioClip clip;

    public bool loop;

    public float volume = 1f;

    public bool isPlaying { get; private set; }

    public void PlayOneShot(AudioClip theClip, float theVolume)
    {
      PlayLog.Add(theClip.name);
    }

    public void Play()
    {
      // Stays true until Stop, unlike Unity, where isPlaying turns false once a clip that does not
      // loop has ended.
      isPlaying = true;
      PlayLog.Add(clip.name);
    }

    public void Stop()
    {
      isPlaying = false;
    }
  }

  public static class AudioListener
  {
    public static float volume = 1f;
  }
}
