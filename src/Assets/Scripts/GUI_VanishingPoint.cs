/*
 * Keeps a static instance and, on each layout change, finds the lowest screen x and y of the
 * visible GUI tiles, scanning one tile per fixed step. Every fixed step CalculateVanishingPoint
 * turns the main camera a little toward a point mirrored from that corner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_VanishingPoint : MonoBehaviour
{
    [SerializeField]
    public static GUI_VanishingPoint gui_vanishingpoint;

    [SerializeField]
    public Vector2 GUICorner = new Vector2();

	void Awake()
    {
        gui_vanishingpoint = this;
    }

	void OnEnable()
    {
        EventManager.onLayoutChange += OnLayoutChange;
    }

	void OnDisable()
    {
        EventManager.onLayoutChange -= OnLayoutChange;
    }

    private void Start()
    {
        OnLayoutChange();
    }

    private bool _gettingUILayout = false;
    private IEnumerator GetUILayout_Thread()
    {
        if ( _gettingUILayout )
            yield break;

        GUICorner.x = Screen.width;
        GUICorner.y = Screen.height;
        
        _gettingUILayout = true;
        // Without an open GUI the corner stays at the screen size, which makes the target the
        // screen centre.
        if ( GUIMain.guimain.GUIActive && GUIMain.guimain.currentOpenedParent )
        { 
            var guiTiles = GameObject.FindGameObjectsWithTag( "GUITile" );
            foreach ( GameObject tile in guiTiles )
            {
                yield return new WaitForFixedUpdate();
                GUITile guitile = tile.GetComponent<GUITile>();
                if ( guitile.visible )
                {
                    GUICorner.x = Mathf.Min( GUICorner.x, guitile.guiTexture.GetScreenRect().xMin );
                    GUICorner.y = Mathf.Min( GUICorner.y, guitile.guiTexture.GetScreenRect().yMin );
                }
            }
        }
        _gettingUILayout = false;
    }
    
    void OnLayoutChange()
    {
        // Restarts by name. The flag is reset because a stopped coroutine never clears it.
        StopCoroutine( "GetUILayout_Thread" );
        _gettingUILayout = false;
        StartCoroutine( "GetUILayout_Thread" );

        CalculateVanishingPoint();
    }

    void CalculateVanishingPoint()
    {
        float minX = GUICorner.x;
        float minY = GUICorner.y;
        
        Vector2 vanishingPointA = new Vector2( minX / 2f, Mathf.Lerp( minY, Screen.height, 0.5f ) );
        Vector2 vanishingPointB = new Vector2( Mathf.Lerp( minX, Screen.width, 0.5f ), minY / 2f );
        
        float lerp = Mathf.InverseLerp( minY, 0f, minX ) * 0.5f + Mathf.InverseLerp( 0f, minX, minY ) * 0.5f;
        Vector2 vanishingPoint = Vector2.Lerp( vanishingPointA, vanishingPointB, lerp );

        Vector2 screenSize = new Vector2( Screen.width, Screen.height );
        // Corner at the origin gives 1, the full computed point, and corner at the screen size
        // gives 0, the centre. The 0.33 power lifts middle values, e.g. 0.125 becomes about 0.5.
        lerp = Mathf.InverseLerp( screenSize.magnitude, 0f, GUICorner.magnitude );
        vanishingPoint = Vector2.Lerp( screenSize * 0.5f, vanishingPoint, Mathf.Pow( lerp, 0.33f ) );

        // Mirrors the point through the screen centre: width 1920 with x 1200 gives 960 - 240 =
        // 720.
        Vector3 screenPoint = new Vector3( Screen.width / 2 - (vanishingPoint.x - Screen.width / 2), Screen.height / 2 - (vanishingPoint.y - Screen.height / 2), Camera.main.nearClipPlane );
        
        // Gets the target rotation by resetting and calling LookAt, then eases from the saved
        // rotation by unscaledDeltaTime per call.
        Quaternion rotation = Camera.main.transform.rotation;
        Camera.main.transform.rotation = Quaternion.identity;
        Camera.main.transform.LookAt( Camera.main.ScreenToWorldPoint( screenPoint ), Vector3.up );

        Camera.main.transform.rotation = Quaternion.Lerp( rotation, Camera.main.transform.rotation, Time.unscaledDeltaTime );
    }

    void FixedUpdate () 
    {
        CalculateVanishingPoint();
    }
}
