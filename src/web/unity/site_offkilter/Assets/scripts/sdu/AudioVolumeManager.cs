/*
 * Keeps a volume position from 0 to 1000, loaded from and saved to PlayerPrefs under a configured
 * key, and maps it onto the global AudioListener volume along a logarithmic curve. An empty key
 * skips PlayerPrefs entirely and uses the clamped default.
 */
using UnityEngine;

public class AudioVolumeManager : MonoBehaviour {

  private const int LIMIT_MIN = 0;

  private const int LIMIT_MAX = 1000;

  [SerializeField]
  private string itsPrefsKey;

  [SerializeField]
  private int itsDefaultPosition;

  private int itsCurrentPosition;

  private void Awake() {
    if (0 < itsPrefsKey.Length) {
      itsCurrentPosition = Mathf.Clamp(PlayerPrefs.GetInt(itsPrefsKey, itsDefaultPosition), LIMIT_MIN, LIMIT_MAX);
    }
    else {
      itsCurrentPosition = Mathf.Clamp(itsDefaultPosition, LIMIT_MIN, LIMIT_MAX);
    }
    SetAudioVolume(itsCurrentPosition);
  }

  public void SetVolumePosition(int thePosition) {
    itsCurrentPosition = Mathf.Clamp(thePosition, LIMIT_MIN, LIMIT_MAX);
    SetAudioVolume(itsCurrentPosition);
  }

  public int LinearToPosition(float theLinearPosition) {
    // Inverse of SetAudioVolume's curve: a linear value of 0 gives 0, 1 gives 1000, and 0.5 gives
    // about 852.
    return Mathf.RoundToInt(Mathf.Log(theLinearPosition * 100f + 1f, 101f) * LIMIT_MAX);
  }

  public int RefVolumePosition() {
    return itsCurrentPosition;
  }

  public void SavePrefs() {
    if (0 < itsPrefsKey.Length) {
      PlayerPrefs.SetInt(itsPrefsKey, itsCurrentPosition);
    }
  }

  private void SetAudioVolume(int thePosition) {
    // Position p maps to (101^(p/1000) - 1)/100. For example, 0 gives 0, 1000 gives 1, and 500
    // gives about 0.09.
    AudioListener.volume = Mathf.Clamp01((Mathf.Pow(101f, thePosition * 0.001f) - 1f) / 100f);
  }

}
