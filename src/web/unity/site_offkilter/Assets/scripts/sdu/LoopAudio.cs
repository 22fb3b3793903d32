/*
 * Loops the AudioSource's clip with volume fades. Awake keeps the volume set in the component as
 * the target. PlayAudio restarts from silence and fades up, and StopAudio fades to zero, then
 * stops playback. Each fade takes a new serial, so a newer fade makes any older one quit at its
 * next step.
 */
using System.Collections;
using UnityEngine;

public class LoopAudio : MonoBehaviour {

  private AudioSource itsAudio;

  private float itsVolume;

  private int itsFadeSerial;

  private void Awake() {
    itsAudio = GetComponent<AudioSource>();
    itsVolume = itsAudio.volume;
  }

  public void PlayAudio(float theFadeTime) {
    itsAudio.volume = 0f;
    itsAudio.loop = true;
    itsAudio.Play();
    StartCoroutine(FadeSequence(itsVolume, theFadeTime));
  }

  public void StopAudio(float theFadeTime) {
    StartCoroutine(FadeSequence(0f, theFadeTime));
  }

  private IEnumerator FadeSequence(float theTargetVolume, float theFadeTime) {
    int theSerial = ++itsFadeSerial;
    float theStartVolume = itsAudio.volume;
    float theTime = 0f;
    while (theTime < theFadeTime) {
      if (theSerial != itsFadeSerial) {
        yield break;
      }
      itsAudio.volume = theStartVolume + (theTargetVolume - theStartVolume) * theTime / theFadeTime;
      yield return null;
      theTime += Time.deltaTime;
    }
    itsAudio.volume = theTargetVolume;
    if (theTargetVolume <= 0f) {
      itsAudio.Stop();
    }
  }

}
