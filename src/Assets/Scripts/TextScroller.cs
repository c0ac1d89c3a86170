/*
 * Scrolls a cycle of text entries up the screen, credits-style, using a fixed pool of GUIText
 * objects. Setting visible to true starts Scroll. Each frame, Scroll spawns the next entry onto a
 * free GUIText when the previous one has risen far enough, then moves every active text up. The
 * loop runs while the public opacity is above zero. After visible is cleared, opacity and the text
 * alphas fall away and the pool is disabled.
 */
using UnityEngine;
using System.Collections;

public class TextScroller : MonoBehaviour {

    [System.Serializable]
    public struct TextEntry{
        public int fontSize;
        public string text;
        public int entrySpacing;
        public bool bold;
    }
    [SerializeField]
    TextEntry[] textEntries;
    [SerializeField]
    GUIText[] guiTexts;
    [SerializeField]
    float scrollSpeed = 0.1f;

    public float opacity;
    bool _visible;
    bool _scroll;

    float entrySpacing;
	
	// -----------------------------------
    public bool visible
    {
        get { return _visible; }
        set
        {
            _visible = value;

            if (visible)
            {
                StartCoroutine(Scroll());
            }
        }
    }
    GUIText findInactiveGUIText(){
        foreach (GUIText g in guiTexts){
            if( !g.enabled )
                return g;
        }

        // With every text in use this returns null. The spawn is then skipped and the same entry
        // is tried again next frame.
        return null;
    }
    IEnumerator Scroll(){
        if (_scroll) yield break;

        _scroll = true;
        GUIText currentText = null;
        int currentEntryIndex = 0;
        bool getNewEntry = false;
        while (_scroll && opacity > 0f)
        {
            // Opacity holds only when visible and at exactly 1. Any other value decays at 2 per
            // second, so 0.5 reaches zero in 0.25 s.
            opacity = (visible && opacity == 1f) ? opacity :
                Mathf.MoveTowards(opacity, 0f, Time.deltaTime * 2f);

            // if no current active text, get a new text
            if (!currentText || !currentText.enabled)
            {
                getNewEntry = true;
            }
            // or check if text is near the top to spawn new one
            else
            {
                Rect textScreenRect = currentText.GetScreenRect();
                // The next entry is spawned once the current text's rect yMin passes the
                // entrySpacing of the last spawned entry.
                getNewEntry = textScreenRect.yMin > entrySpacing;
            }

            if (getNewEntry)
            {
                TextEntry currentEntry = textEntries[currentEntryIndex];
                currentText = spawnGUIEntry(ref currentEntry);
                if (currentText)
                {
                    // The entry index wraps, so the list repeats until scrolling stops.
                    currentEntryIndex = (currentEntryIndex + 1) % textEntries.Length;
                }
            }

            ScrollEntriesUp();
			
			yield return null;
		}
		
		foreach( GUIText g in guiTexts ){
			g.enabled = false;
		}
        _scroll = false;
    }
    void ScrollEntriesUp()
    {
        foreach (GUIText guiText in guiTexts)
        {
            if (!guiText.enabled) continue;

            Rect screenRect = guiText.GetScreenRect();
            // X is recentred each frame. Y rises by scrollSpeed screen heights per second, which
            // is 108 px/s at 1080 px height and 0.1.
            guiText.pixelOffset = new Vector2(Screen.width * 0.5f, guiText.pixelOffset.y + Time.deltaTime * Screen.height * scrollSpeed);
            guiText.color = visible ? guiText.color : new Color(guiText.color.r, guiText.color.g, guiText.color.b, Mathf.MoveTowards(guiText.color.a, 0f, Time.deltaTime));

            // Texts that pass the top or fade fully out are disabled and return to the pool.
            if(screenRect.yMin > Screen.height || guiText.color.a == 0f) guiText.enabled = false;
        }
    }
    GUIText spawnGUIEntry(ref TextEntry currentEntry){
        GUIText guiText = findInactiveGUIText();

        if (!guiText)
            return null;

        guiText.enabled = true;
        guiText.text = currentEntry.text;
        // Non-bold entries get 75% of the current opacity.
        guiText.color = currentEntry.bold ? new Color(1f, 1f, 1f, opacity) : new Color(1f, 1f, 1f, 0.75f * opacity);
        guiText.fontSize = (int)(currentEntry.fontSize * GUIMain.UIScale);

        // Stored for the spacing test in Scroll, scaled by the same UI scale as the font size.
        entrySpacing = currentEntry.entrySpacing * GUIMain.UIScale;
        Rect screenRect = guiText.GetScreenRect();

        // The text is offset down by its own height before it scrolls in.
        guiText.pixelOffset = new Vector2(Screen.width * 0.5f, -screenRect.height);

        return guiText;
    }
}
