/*
 * Plays the game's sound effects through one AudioSource, pairing each effect's inspector-assigned
 * clip with its own volume scale. Awake stores this component and its AudioSource in static
 * fields, so any code can call the static Play methods without holding a reference. The Play
 * methods therefore work only after this Awake has run. If several instances exist, the last one
 * to wake supplies the clips.
 */
using UnityEngine;

public class AudioClipPlayer : MonoBehaviour {

  [SerializeField]
  private AudioClip itsCellClip;

  [SerializeField]
  private float itsCellVolume;

  [SerializeField]
  private AudioClip itsRemoveClip;

  [SerializeField]
  private float itsRemoveVolume;

  [SerializeField]
  private AudioClip itsStartClip;

  [SerializeField]
  private float itsStartVolume;

  [SerializeField]
  private AudioClip itsClearClip;

  [SerializeField]
  private float itsClearVolume;

  [SerializeField]
  private AudioClip itsDeadendClip;

  [SerializeField]
  private float itsDeadendVolume;

  [SerializeField]
  private AudioClip itsUndoClip;

  [SerializeField]
  private float itsUndoVolume;

  [SerializeField]
  private AudioClip itsRedoClip;

  [SerializeField]
  private float itsRedoVolume;

  [SerializeField]
  private AudioClip itsStopClip;

  [SerializeField]
  private float itsStopVolume;

  [SerializeField]
  private AudioClip itsOpeningClip;

  [SerializeField]
  private float itsOpeningVolume;

  /// <summary>
  /// Static handle set in Awake; every Play method reads its clip and volume through it, so a call
  /// made before Awake throws a null reference.
  /// </summary>
  private static AudioClipPlayer itsPlayerInstance;

  /// <summary>
  /// Taken with GetComponent in Awake, so this GameObject needs an AudioSource of its own.
  /// </summary>
  private static AudioSource itsAudio;

  private void Awake() {
    itsPlayerInstance = this;
    itsAudio = GetComponent<AudioSource>();
  }

  public static void PlayCell() {
    // PlayOneShot layers the clip over anything already playing on the source rather than
    // replacing it; the volume scales the source's own volume.
    itsAudio.PlayOneShot(itsPlayerInstance.itsCellClip, itsPlayerInstance.itsCellVolume);
  }

  public static void PlayRemove() {
    itsAudio.PlayOneShot(itsPlayerInstance.itsRemoveClip, itsPlayerInstance.itsRemoveVolume);
  }

  public static void PlayStart() {
    itsAudio.PlayOneShot(itsPlayerInstance.itsStartClip, itsPlayerInstance.itsStartVolume);
  }

  public static void PlayClear() {
    itsAudio.PlayOneShot(itsPlayerInstance.itsClearClip, itsPlayerInstance.itsClearVolume);
  }

  public static void PlayDeadend() {
    itsAudio.PlayOneShot(itsPlayerInstance.itsDeadendClip, itsPlayerInstance.itsDeadendVolume);
  }

  public static void PlayUndo() {
    itsAudio.PlayOneShot(itsPlayerInstance.itsUndoClip, itsPlayerInstance.itsUndoVolume);
  }

  public static void PlayRedo() {
    itsAudio.PlayOneShot(itsPlayerInstance.itsRedoClip, itsPlayerInstance.itsRedoVolume);
  }

  public static void PlayStop() {
    itsAudio.PlayOneShot(itsPlayerInstance.itsStopClip, itsPlayerInstance.itsStopVolume);
  }

  public static void PlayOpening() {
    itsAudio.PlayOneShot(itsPlayerInstance.itsOpeningClip, itsPlayerInstance.itsOpeningVolume);
  }

}
