/*
 * Waits a frame so a clip assigned during enabling is the one played, then plays it and turns
 * itself off once the clip's length has passed.
 */
using System.Collections;
using UnityEngine;

public class RingNote : MonoBehaviour {
    private IEnumerator PlayOneShot() {
        yield return null;
        audio.Play();
        yield return new WaitForSeconds(audio.clip.length * Time.timeScale);
        Destroy();
    }

    void OnEnable() {
        StartCoroutine(PlayOneShot());
    }

    void Destroy() {
        audio.Stop();
        gameObject.SetActive(false);
    }

    void OnDisable() {
        CancelInvoke();
    }
}
