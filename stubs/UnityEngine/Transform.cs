// Stand-in for UnityEngine's Transform and RectTransform: parent and children, local position/rotation/scale and
// the world values computed from them through the parents' matrices, Find by name path, SetParent (keeping the
// world placement if asked), Rotate, RotateAround, LookAt, Translate and the point/direction conversions.
// RectTransform keeps anchors and size; its anchoredPosition is its local x/y and its rect is centred on it (pivot
// in the middle).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
			set { localRot = Quaternion.Euler(value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentT == null ? m : parentT.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.localToWorldMatrix.MultiplyPoint3x4(localPos); }
			set { localPos = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		/// <summary>
		/// Multiplies the parents' scales axis by axis and ignores their rotations, so under a
		/// rotated parent with non-uniform scale it can differ from Unity's lossyScale, which is
		/// taken from the world matrix; SetParent relies on it to keep the world scale.
		/// </summary>
		internal Vector3 LossyScale
		{
			get { return parentT == null ? localScl : Vector3.Scale(parentT.LossyScale, localScl); }
		}

		internal Transform Root
		{
			get
			{
				Transform t = this;
				while (t.parentT != null)
					t = t.parentT;
				return t;
			}
		}

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, null) || parent.destroyed)
				parent = null;
			if (ReferenceEquals(parent, parentT))
				return;
			bool wasActive = owner.activeInHierarchy;
			Vector3 pos = position, scale = LossyScale;
			Quaternion rot = rotation;
			parentT?.children.Remove(this);
			parentT = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent == null ? Vector3.one : parent.LossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (owner.activeInHierarchy != wasActive)
				Engine.ActivationChanged(owner, !wasActive);
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		// A direct child by name, or a path of names ("Arm/Hand"); inactive children are found too.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.children.Find(c => !c.destroyed && c.owner.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string n)
		{
			return Find(n);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			return localToWorldMatrix.MultiplyPoint3x4(position);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			return worldToLocalMatrix.MultiplyPoint3x4(position);
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		// Moves along the object's own axes.
		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}

		// Rotations about the object's own axes.
		public void Rotate(Vector3 eulers)
		{
			localRot = localRot * Quaternion.Euler(eulers);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRot = localRot * Quaternion.AngleAxis(angle, axis);
		}

		// Turns about a world axis through a world point, moving the position with it.
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero)
				rotation = Quaternion.LookRotation(dir, worldUp);
		}
	}

	public sealed class RectTransform : Transform
	{
		[SerializeField] Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 _sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchorMin
		{
			get { return _anchorMin; }
			set { _anchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return _anchorMax; }
			set { _anchorMax = value; }
		}

		public Vector2 sizeDelta
		{
			get { return _sizeDelta; }
			set { _sizeDelta = value; }
		}

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		// The parent's size (the screen for a root) spread between the anchors, plus sizeDelta; a root canvas covers
		// the screen.
		Vector2 Size
		{
			get
			{
				Vector2 p = parentT is RectTransform r ? r.Size : new Vector2(Screen.width, Screen.height);
				if (parentT == null && owner.GetComponent<Canvas>() != null)
					return p;
				return new Vector2(p.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, p.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
			}
		}

		public Rect rect
		{
			get
			{
				Vector2 s = Size;
				return new Rect(-s.x / 2f, -s.y / 2f, s.x, s.y);
			}
		}

		// Bottom-left, top-left, top-right, bottom-right, in world space.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			// An array that is null or has fewer than four elements throws here, unlike Unity,
			// which logs an error and leaves the array untouched.
			Vector2 h = Size / 2f;
			Matrix4x4 m = localToWorldMatrix;
			fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(-h.x, -h.y, 0f));
			fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(-h.x, h.y, 0f));
			fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(h.x, h.y, 0f));
			fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(h.x, -h.y, 0f));
		}
	}
}
