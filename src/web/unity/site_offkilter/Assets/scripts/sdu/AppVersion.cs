/*
 * Writes the prefix plus the application version into this object's TextMeshPro text once, then
 * removes this component.
 */
using TMPro;
using UnityEngine;

public class AppVersion : MonoBehaviour {

  [SerializeField]
  private string itsPrefix = "";

  private void Awake() {
    transform.GetComponent<TextMeshProUGUI>().text = itsPrefix + Application.version;
    Destroy(this);
  }

}
