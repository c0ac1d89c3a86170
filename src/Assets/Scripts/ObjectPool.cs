using UnityEngine;
using System.Collections.Generic; // for the list
 
public class ObjectPool : MonoBehaviour
{
	public GameObject 		poolObject;  // Prefab que queremos
	public int  			Length = 16;  // Cuantas queremos	in Pool
	public bool 			parentUnderThis;
	public List<GameObject> pool;         // // List of objects in our group
	public bool 			grow = true;     // If our pool should grow if we run out
	
	void Awake()  //Instantiate the false objects in Awake() so that they can be ready when the game starts
	{
		// Length starts as the inspector's count. After that it must always equal pool.Count,
		// because every loop runs to Length.
		pool = new List<GameObject>();
		for(int i = 0; i < Length; i ++ )
		{
			GameObject obj = Instantiate(poolObject) as GameObject;
			obj.SetActive(false);
			if (parentUnderThis)
			{
				obj.transform.parent = transform;
			}
			pool.Add(obj);
		}
	}

	/// <summary>
	/// Counts only active objects. With none active it returns null, and both distance and count
	/// are 0.
	/// </summary>
	public GameObject GetFurthestFromPoint(Vector3 point, out float distance, out int count)
	{
		GameObject furthestFromPointObject = null;
		float furthestFromPointDistance = 0.0f;

		distance = 0.0f;
		count = 0;

		for(int i = 0; i < Length; i ++ )
		{
			if (pool[i].activeInHierarchy)
			{
				count++;
				distance = (point - pool[i].transform.position).magnitude;
				if (    (furthestFromPointObject == null)
					 || (distance > furthestFromPointDistance))
				{
					furthestFromPointObject = pool[i];
					furthestFromPointDistance = distance;
				}
			}
		}
		distance = furthestFromPointDistance;
		return furthestFromPointObject;
	}
 
	// To get our pooled objects
	public GameObject GetPooledObject(Vector3 position = new Vector3(), Quaternion? rotation = null)
	{
		// Reuses the first inactive object, placing and rotating it before activating it.
		for(int i = 0; i < Length; i ++ )
		{
			if(!pool[i].activeInHierarchy) // Pillamos el 1ยบ que está desactivado
			{		
				pool[i].transform.position = position;  //se lo pasamos en nuestros parámetros
				pool[i].transform.rotation = rotation ?? Quaternion.identity;	
				pool[i].SetActive(true);               //Activo 
				return pool[i]; 					   // retorno a utilizarlo
			}
		}
		
		// With grow off, a full pool returns null.
		if(grow) // Si no entra en el for y grow = 1, entonces este retorno
		{
			GameObject obj = Instantiate(poolObject, position, rotation ?? Quaternion.identity) as GameObject;
			pool.Add(obj);
			if (parentUnderThis)
			{
				obj.transform.parent = transform;
			}
			obj.SetActive(true);
			Length++;
			return obj;
		}
		return null; // If we are undergrowing, then we return null since we didnt find
	// any deactivated objects
	}
}
