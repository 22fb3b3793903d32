/*
 * Ties a volume slider to AudioVolumeManager with an audible test sound. While operation is
 * enabled, the first slider change starts a looping test sound and a coroutine; later changes only
 * move the target and update the displayed percentage. The coroutine moves the applied volume
 * toward the target at 4000 position units per second for as long as the mouse button is held or
 * the target is unreached. It then saves the setting and fades the test sound out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AudioVolumeSettingSd : MonoBehaviour {

  [SerializeField]
  private Slider itsAudioVolumeSlider;

  [SerializeField]
  private bool isSelfAvail;

  [SerializeField]
  private TextMeshProUGUI itsAudioVolumeDisplayTMP;

  private AudioVolumeManager itsAudioVolumeManager;

  private LoopAudio itsLoopAudio;

  private float itsTargetPosition;

  private float itsCurrentPosition;

  private bool isOperationAvail;

  private bool isAudioTestOn;

  private void Awake() {
    itsAudioVolumeManager = GetComponent<AudioVolumeManager>();
    itsLoopAudio = GetComponent<LoopAudio>();
  }

  private void Start() {
    itsTargetPosition = itsAudioVolumeManager.RefVolumePosition();
    itsCurrentPosition = itsTargetPosition;
    itsAudioVolumeSlider.SetValueWithoutNotify(itsCurrentPosition);
    // The 0–1000 position is shown as 0–100 by dividing by ten.
    itsAudioVolumeDisplayTMP.text = (itsCurrentPosition / 10f).ToString("N0");
    SetOperationAvail(isSelfAvail);
  }

  public void SetOperationAvail(bool theValue) {
    isOperationAvail = theValue;
    itsAudioVolumeSlider.interactable = theValue;
  }

  public void ChangeAudioVolume(float theValue) {
    if (isOperationAvail) {
      // isAudioTestOn keeps only one test sequence running; it clears only after the sequence has
      // saved.
      if (!isAudioTestOn) {
        itsLoopAudio.PlayAudio(0.25f);
        isAudioTestOn = true;
        // The coroutine is started by name string, so this string must match the method name.
        StartCoroutine("AudioTestSequence");
      }
      itsTargetPosition = theValue;
      itsAudioVolumeDisplayTMP.text = Mathf.RoundToInt(theValue / 10f).ToString();
    }
  }

  private IEnumerator AudioTestSequence() {
    while (Input.GetMouseButton(0) || (itsTargetPosition != itsCurrentPosition)) {
      if (itsTargetPosition != itsCurrentPosition) {
        if (itsTargetPosition < itsCurrentPosition) {
          // For example, at 60 frames per second each frame moves about 67 units, so a full 0–1000
          // swing takes about a quarter of a second.
          itsCurrentPosition -= 4000f * Time.deltaTime;
          if (itsCurrentPosition < itsTargetPosition) {
            itsCurrentPosition = itsTargetPosition;
          }
        }
        else {
          itsCurrentPosition += 4000f * Time.deltaTime;
          if (itsTargetPosition < itsCurrentPosition) {
            itsCurrentPosition = itsTargetPosition;
          }
        }
        itsAudioVolumeManager.SetVolumePosition(Mathf.RoundToInt(itsCurrentPosition));
      }
      yield return null;
    }
    // A short pause after the volume settles, before saving and stopping the test sound.
    yield return new WaitForSeconds(0.1f);
    itsAudioVolumeManager.SavePrefs();
    isAudioTestOn = false;
    itsLoopAudio.StopAudio(0.5f);
  }

}
