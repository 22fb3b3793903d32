// A stand-in for the Unity engine, not Unity: the value types, Mathf and Random that the game's scripts use.
using System;

namespace UnityEngine
{
  /// <summary>
  /// Vectors, rects and colors are plain field structs with few operators; Mathf wraps System.Math,
  /// and Random wraps one shared System.Random.
  /// </summary>
  public struct Vector2
  {
    public float x;

    public float y;

    public Vector2(float theX, float theY)
    {
      x = theX;
      y = theY;
    }
  }

  public struct Vector3
  {
    public float x;

    public float y;

    public float z;

    public Vector3(float theX, float theY, float theZ)
    {
      x = theX;
      y = theY;
      z = theZ;
    }

    public static Vector3 operator +(Vector3 theLeft, Vector3 theRight) => new Vector3(theLeft.x + theRight.x, theLeft.y + theRight.y, theLeft.z + theRight.z);

    public static implicit operator Vector2(Vector3 theValue) => new Vector2(theValue.x, theValue.y);
  }

  public struct Vector4
  {
    public float x;

    public float y;

    public float z;

    public float w;

    public Vector4(float theX, float theY, float theZ, float theW)
    {
      x = theX;
      y = theY;
      z = theZ;
      w = theW;
    }
  }

  public struct Rect
  {
    public float x;

    public float y;

    public float width;

    public float height;

    public Rect(float theX, float theY, float theWidth, float theHeight)
    {
      x = theX;
      y = theY;
      width = theWidth;
      height = theHeight;
    }
  }

  public struct Color
  {
    public float r;

    public float g;

    public float b;

    public float a;

    public Color(float theR, float theG, float theB, float theA = 1f)
    {
      r = theR;
      g = theG;
      b = theB;
      a = theA;
    }

    public static Color black => new Color(0f, 0f, 0f);
  }

  public struct Color32
  {
    public byte r;

    public byte g;

    public byte b;

    public byte a;

    public Color32(byte theR, byte theG, byte theB, byte theA)
    {
      r = theR;
      g = theG;
      b = theB;
      a = theA;
    }
  }

  public static class Mathf
  {
    public static float Pow(float theValue, float thePower) => (float)Math.Pow(theValue, thePower);

    public static float Log(float theValue, float theBase) => (float)Math.Log(theValue, theBase);

    public static int Clamp(int theValue, int theMin, int theMax) => Math.Clamp(theValue, theMin, theMax);

    public static float Clamp01(float theValue) => Math.Clamp(theValue, 0f, 1f);

    public static int RoundToInt(float theValue) => (int)Math.Round(theValue);

    public static int FloorToInt(float theValue) => (int)Math.Floor(theValue);
  }

  public static class Random
  {
    private static System.Random itsRandom = new System.Random();

    /// <summary>
    /// From theMin up to theMax, theMax left out.
    /// </summary>
    public static int Range(int theMin, int theMax) => itsRandom.Next(theMin, theMax);

    /// <summary>
    /// Never reaches 1, unlike Unity, whose Random.value can return 1.
    /// </summary>
    public static float value => (float)itsRandom.NextDouble();
  }
}
