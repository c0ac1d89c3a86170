using UnityEngine;
using System.Collections;

/// <summary>
/// Singleton. Every frame it scans Obstacle-tagged objects, adds up proximity scores, places pooled
/// warnings and feeds camera shake.
/// </summary>
public class ProximityManager : MonoBehaviour
{
    private static ObjectVisPool objectpool;
    public static ProximityManager proximitymanager;

    public float maxProximity = 10f;
    //how close an object is to the player physically (but not necessarily visible to the player)
    public float collisionProximity;
    //how close an actual seen object is to player
    public float visibleProximity;
    //number representing how many objects of different size/orientation are near
    public float rawProximity;
    public static Vector3 collisionNormalVect = Vector3.zero;

    /// <summary>
    /// Both stay 9999 when no obstacle is within maxProximity.
    /// </summary>
    public static float minimumProximity;
    public static float nearestPlane;

    void Awake()
    {
        proximitymanager = this;
        objectpool = this.GetComponent<ObjectVisPool>();
        collisionProximity = 0f;
        visibleProximity   = 0f;
        rawProximity = 0f;

        StartCoroutine(ProximityManager_Thread());
    }

    IEnumerator ProximityManager_Thread()
    {
        while (true)
        {
            // Yields first, so the first check runs on the frame after Awake.
            yield return null;
            CheckProximity();
        }
    }

    GameObject FindExistingProximityWarning(GameObject obstacle)
    {
        // Only enabled pool entries are searched, so each obstacle keeps at most one active
        // warning.
        for (int i = 0; i < objectpool.Length; i++)
        {
            if (objectpool.visPool[i].enabled)
            {
                ProximityWarning pw = objectpool.pool[i].GetComponent<ProximityWarning>();
                if (pw.linkedObstacle == obstacle)
                {
                    return objectpool.pool[i];
                }
            }
        }
        return null;
    }

    void CreateOrUpdateProximityWarning(Ray positionOrientation, GameObject obstacle, float distance)
    {
        //do not create new proximity warning if the player doesn't exist anymore, or if point is far away
        if (!Player.player || !obstacle.activeInHierarchy || EventManager.gamestage != EventManager.GameStage.running)
            return;
        GameObject inst = FindExistingProximityWarning(obstacle); //keep track of an existing proxwarning for the same obstacle
        if (!inst)
        {
            int availableIndex;
            float dist;
            inst = objectpool.GetFurthestFromPoint(Player.player.transform.position, out dist, out availableIndex);
            // A free slot gets a fresh warning with a 1 s grace before its own distance check.
            // Otherwise the furthest warning is taken over only when it is farther away than the
            // new point.
            if (availableIndex < objectpool.Length)
            { 
                //we found an available one, use that instead
                inst = objectpool.GetPooledObject(positionOrientation.origin, new Quaternion());

                //newly instantiated proximity warnings should always get moved if they're closer than existing ones, so
                //we'll set them at a low timer before checking if they are further away to make sure they come forward
                if (inst) inst.GetComponent<ProximityWarning>().checkDistanceTimer = 1f;
            }
            else if (dist < distance)
            {
                //don't bother if the existing proxwarning instance is closer than potential one
                inst = null;
            }
            else if (inst && inst.GetComponent<ProximityWarning>().audio.isPlaying)
            {
                //reset sound, with least-danger values
                inst.GetComponent<ProximityWarning>().audio.Stop();
            }
        }

        if (inst)
        {
            ProximityWarning warning = inst.GetComponent<ProximityWarning>();
            warning.UpdatePosition(positionOrientation, obstacle.gameObject, distance);
        }
    }
    public void CheckProximity()
    {
        //reset collision normal vector
        collisionNormalVect = Vector3.zero;

        //escape if player does not exist
        if (!Player.player || EventManager.gamestage != EventManager.GameStage.running)
        {
            // -1 marks no player or not running, unlike 0, which means nothing near.
            collisionProximity = -1f;
            visibleProximity = -1f;
            rawProximity = -1f;
            return;
        }
        collisionProximity = 0f;
        visibleProximity = 0f;
        rawProximity = 0f;

        float distance;
		float realTimeSpeed;
        Vector3 heading;
		Vector3 point;
		Vector3 surfaceNormal;
		float angle;

        GameObject[] obstacle = GameObject.FindGameObjectsWithTag("Obstacle");

        minimumProximity = 9999f;
        nearestPlane = 9999f;
        bool debug = false;
        Vector3 tempCollisionVect = Vector3.zero;
		//for each obstacle, use the closest coordinate on the bounds, and assume it's the closest point on the collider
        foreach(GameObject obs in obstacle) {
            if (!obs.collider)
                continue;

            // Uses the closest point on the bounds as if it were on the collider. Obstacles
            // flagged by debug are kept out of nearestPlane.
            point = VMath.ClosestPointOnBounds(obs.transform, Player.player.transform.position, out surfaceNormal, out debug);
            heading = point - Player.player.transform.position; 
            distance = heading.magnitude;

            float distanceHorizontal = Vector3.ProjectOnPlane(heading, Vector3.up).magnitude;

            // Within 50 horizontal units this can only lower worldAltitude, down to the obstacle's
            // height.
            if (EndlessLevelManager.endlesslevelmanager && distanceHorizontal < 50)
            {
                //continuous level compensation routine
                //arguments;
                //if the thing we're close to, has a flat plane facing north/foward
                if (obs.transform.forward.z > 0)
                    //and if the player is below 85 units off the adjustment height
                    if (Player.player.transform.position.y < EndlessLevelManager.endlesslevelmanager.worldAltitude + 85f)
                        if (obs.collider.bounds.max.y - 15 < Player.player.transform.position.y)
                        {
                            EndlessLevelManager.endlesslevelmanager.worldAltitude = Mathf.Min(EndlessLevelManager.endlesslevelmanager.worldAltitude, obs.transform.position.y);
                        }
            }

            //only consider obstacles that are nearby
            Vector3 warningNormalVect;
            // Gate at maxProximity (default 10). Only obstacles this close add to the scores or
            // get warnings.
            if ((VMath.ClosestPointOnBounds(obs.transform, Player.player.transform.position, out warningNormalVect, out debug) - Player.player.transform.position).magnitude <= maxProximity)
            {
                // nearestPlane and collisionNormalVect follow the closest unflagged obstacle.
                // minimumProximity follows the closest of all.
                if (distance < nearestPlane && !debug)
                {
                    nearestPlane = distance;
                    collisionNormalVect = warningNormalVect;
                }
                if (distance < minimumProximity) minimumProximity = distance;

                heading = heading.normalized;
                // Distance 0 means inside the bounds, which adds 1 to each score and places no
                // warning. Otherwise, angle -0.25 at distance 9 adds 0.5 × 0.833 ≈ 0.42 to
                // collisionProximity. rawProximity adds at most 0.25 per obstacle, reached at 6
                // units. A visible obstacle at 1 unit adds 0.5 to visibleProximity.
                if (distance <= 0)
                {
                    //player is inside the bounds
                    collisionProximity += 1;
                    visibleProximity   += 1;
                    rawProximity += 1;
                }
                else
                {
                    //proximity caclulations here
                    angle = Vector3.Dot(surfaceNormal, Player.player.rigidbody.velocity.normalized);

                    //create a warning object, based on distance, heading, and object
                    CreateOrUpdateProximityWarning(new Ray(point, surfaceNormal), obs, distance);

					//angular forgiveness
					//angle 0.5f is a 60 degree threshold, -1f is a 180 one
					//distance 24 is the 'threshold', anyhing further away is ignored, anything closer is smoothly interpolated
					collisionProximity += Mathf.InverseLerp(0.5f, -1f, angle) * Mathf.InverseLerp(24f, 6f, distance); 
					
					//if it's visible, we reduce the distance to warning by floating point by half a unit depending on distance
					visibleProximity += (obs.renderer.isVisible) ? Mathf.Pow(Mathf.InverseLerp(24f, 1f, distance), 2f) * 0.50f: 0f;
					
					//rawProximity is a general 'something is near the player' value regardless of player heading/obstacle orientation/visibility
					rawProximity += 0.25f * Mathf.InverseLerp(24f, 6f, distance); 
                }
            }
        }

        //move the collisionNormalVect several orders of magnitude times slower after the vect has been computed
        collisionNormalVect = Vector3.Slerp(collisionNormalVect, tempCollisionVect, Time.unscaledDeltaTime * 0.25f);

        //scale up camera shake values
        float vibrationModifier = Time.timeScale * Mathf.InverseLerp(20f, 35f, Player.player.rigidbody.velocity.magnitude);
        // The modifier is 0 below speed 20. At speed 35, timeScale 1 and minimumProximity 6.5,
        // each queue gets 0.5 × 0.5 = 0.25. The 9999 sentinel adds nothing.
        if (ChaseCamera.chasecamera)
        {
            ChaseCamera.chasecamera.rumbleQueue += vibrationModifier * Mathf.InverseLerp(12f, 1f, minimumProximity) * 0.5f;
            ChaseCamera.chasecamera.vibrationQueue += vibrationModifier * Mathf.InverseLerp(12f, 1f, minimumProximity) * 0.5f;
        }
    }
}
