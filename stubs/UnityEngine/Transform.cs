// Stand-in for Unity: the transform hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal virtual void CopyLocal(Transform t)
		{
			localPosition = t.localPosition; localRotation = t.localRotation; localScale = t.localScale;
		}

		public Transform parent { get => _parent; set => SetParent(value, true); }

		/// <summary>
		/// With worldPositionStays, only world position and rotation are kept and localScale is
		/// left as it is, while Unity also keeps the world scale.
		/// </summary>
		public void SetParent(Transform value, bool worldPositionStays = true)
		{
			if (ReferenceEquals(value, _parent)) return;
			Vector3 pos = position; Quaternion rot = rotation;
			_parent?._children.Remove(this);
			_parent = value;
			_parent?._children.Add(this);
			if (worldPositionStays) { position = pos; rotation = rot; }
		}

		public Transform root => _parent is null ? this : _parent.root;
		public int childCount => _children.Count;
		public Transform GetChild(int index) => _children[index];

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return _parent is null ? m : _parent.localToWorldMatrix * m;
			}
		}

		public Vector3 position
		{
			get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => _parent is null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p) => localToWorldMatrix.inverse.MultiplyPoint3x4(p);
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		internal override void CopyLocal(Transform t)
		{
			base.CopyLocal(t);
			if (t is RectTransform r) { sizeDelta = r.sizeDelta; pivot = r.pivot; }
		}
	}
}
