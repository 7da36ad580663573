// Stand-in for the Unity engine (UnityEngine): Transform, local position, rotation and scale under the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		[System.NonSerialized] internal Vector3 lp, ls = new Vector3(1, 1, 1);
		[System.NonSerialized] internal Quaternion lr = Quaternion.identity;
		[System.NonSerialized] internal Transform p;
		[System.NonSerialized] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		public Vector3 position {
			get { return (object)p == null ? lp : p.TransformPoint(lp); }
			set { lp = (object)p == null ? value : p.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return (object)p == null ? lr : p.rotation * lr; }
			set { lr = (object)p == null ? value : Quaternion.Inverse(p.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
		/// <summary>The product of the local scales up the chain (rotation ignored).</summary>
		internal Vector3 lossyScale { get { return (object)p == null ? ls : Vector3.Scale(p.lossyScale, ls); } }

		internal Vector3 TransformPoint(Vector3 v) {
			Vector3 r = lp + lr * Vector3.Scale(ls, v);
			return (object)p == null ? r : p.TransformPoint(r);
		}
		internal Vector3 InverseTransformPoint(Vector3 v) {
			if ((object)p != null) v = p.InverseTransformPoint(v);
			return Vector3.Scale(inv(ls), Quaternion.Inverse(lr) * (v - lp));
		}
		static Vector3 inv(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }

		public Transform parent {
			get { return p; }
			set {
				if ((object)value == p) return;
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				bool was = go.activeInHierarchy, scene = go.inScene;
				if ((object)p != null) p.children.Remove(this);
				p = value;
				if ((object)value != null) value.children.Add(this);
				position = wp;
				rotation = wr;
				ls = (object)value == null ? ws : Vector3.Scale(ws, inv(value.lossyScale));
				Engine.hierarchyChanged(go, was, scene);
			}
		}

		/// <summary>
		/// Always rotates about local axes; Unity's Rotate also has overloads that take a Space or
		/// an axis and angle.
		/// </summary>
		public void Rotate(float x, float y, float z) { lr = lr * Quaternion.Euler(x, y, z); }
		public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }

		/// <summary>A copy of the children, so the loop body may re-parent them.</summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
