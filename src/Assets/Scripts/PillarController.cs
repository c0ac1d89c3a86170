/*
 * Keeps a pillar's shader vertex scale, pivot, box collider and top transform in step. The scale
 * and pivot setters update the material and rebuild the collider and top only when the value
 * changes. LateUpdate swaps in the material chosen by the material field.
 */
using System.Collections;
using UnityEngine;

public class PillarController : MonoBehaviour
{
	public enum MaterialType
	{
		BaseOnly,
		Glass,
		Shell,
		Combo
	}

	[SerializeField] Transform _pillarTop;
	[SerializeField] Transform _gate;
	[SerializeField] BoxCollider _boxCollider;
	[SerializeField] Material[] _materials;
	public MaterialType material;
	MaterialType _currentMaterial;

	public Vector3 rootPosition;
	public Quaternion rootRotation;
	public Quaternion endRotation;
	public Vector3 endPosition = Vector3.zero;
	public Vector3 endScale = Vector3.one;
	public float animLerp;

	Vector3 _scale = Vector3.one;
	Vector3 _pivot = Vector3.zero;

	[SerializeField] Vector3 _modelCenter;
	[SerializeField] Vector3 _modelSize;

	void LateUpdate()
	{
		if (_currentMaterial != material)
		{
			_currentMaterial = material;
			// A new material lacks the vectors, so they are reapplied. _currentMaterial starts at
			// BaseOnly, so no swap happens until material differs from that.
			renderer.material = _materials[(int)material];
			renderer.material.SetVector( "_VertexScale", new Vector4( _scale.x, _scale.y, _scale.z, 1 ) );
			renderer.material.SetVector( "_PivotPoint", new Vector4( _pivot.x, _pivot.y, _pivot.z, 1 ) );
		}
	}

	public Vector3 scale
	{
		get
		{
			return _scale;
		}
		set
		{
			if (_scale != value)
			{
				_scale = value;
				renderer.material.SetVector( "_VertexScale", new Vector4( value.x, value.y, value.z, 1 ) );
				_boxCollider.size = Vector3.Scale( _modelSize, value );
				// The collider is offset by the pivot scaled along with the model. The top is then
				// placed at the collider's forward face, half the scaled length ahead of its
				// centre.
				_boxCollider.center = _modelCenter + Vector3.Scale( _pivot, _scale );
				_pillarTop.localPosition = _boxCollider.center + Vector3.forward * _modelSize.z * 0.5f * _scale.z;
				_pillarTop.localScale = new Vector3( _scale.x, _scale.y, 1f );
			}
		}
	}

	public Vector3 pivot
	{
		get
		{
			return _pivot;
		}
		set
		{
			if (_pivot != value)
			{
				_pivot = value;
				renderer.material.SetVector( "_PivotPoint", new Vector4( value.x, value.y, value.z, 1 ) );
				_boxCollider.center = _modelCenter + Vector3.Scale( value, _scale );
				_pillarTop.localPosition = _boxCollider.center + Vector3.forward * _modelSize.z * 0.5f * _scale.z;
			}
		}
	}

	void Start()
	{
	}

	void Update()
	{
	}
}
