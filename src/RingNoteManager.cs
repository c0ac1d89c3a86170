/*
 * Chooses the clip for a ring hit and attaches it to a pooled object at the hit position.
 */
using UnityEngine;

public class RingNoteManager : MonoBehaviour {
    public static RingNoteManager ringnotemanager;
    private ObjectPool objectpool;
    
    void Awake(){
        ringnotemanager = this;
        objectpool = GetComponent<ObjectPool>();
    }

    public void PlayRingNote(Vector3 position, OptionMusic.Note note, bool bullsEye = false) {
        AudioClip clip;
        // With no ring notes loaded, a random cymbal replaces the note.
        if (OptionMusic.optionmusic.ringNoteCount < 1) {
            clip = OptionMusic.optionmusic.ringCymbals[Random.Range(0,OptionMusic.optionmusic.ringCymbals.Length)];
        } else if(bullsEye){
            clip = OptionMusic.optionmusic.ringBullsEyeNotes[(int)note];
        } else {
            clip = OptionMusic.optionmusic.ringNotes[(int)note];
        }
        GameObject newNote = objectpool.GetPooledObject(position, new Quaternion());
        // Only the clip is set here; playing it is left to the pooled object.
        newNote.audio.clip = clip;
    }
}
