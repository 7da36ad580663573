// Stand-in for the Unity engine (UnityEngine): 2D colliders, bodies and collisions (axis-aligned boxes, see Engine).
using System;

namespace UnityEngine {
	public abstract class Collider2D : Behaviour {
		public bool isTrigger;

		/// <summary>The Rigidbody2D on this object or the nearest above it.</summary>
		internal Rigidbody2D body() {
			for (Transform t = transform; (object)t != null; t = t.p) {
				Rigidbody2D b = t.go.GetComponent<Rigidbody2D>();
				if (b != null) return b;
			}
			return null;
		}

		internal abstract void box(out Vector2 min, out Vector2 max);
	}

	/// <summary>A box of size around the object's position, scaled by its lossyScale.</summary>
	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);

		internal override void box(out Vector2 min, out Vector2 max) {
			Vector3 s = transform.lossyScale, c = transform.position;
			float w = Math.Abs(size.x * s.x) / 2, h = Math.Abs(size.y * s.y) / 2;
			min = new Vector2(c.x - w, c.y - h); max = new Vector2(c.x + w, c.y + h);
		}
	}

	/// <summary>Marks a body for the overlap messages; it does not move anything.</summary>
	public class Rigidbody2D : Component { }

	public class Collision2D {
		public Collider2D collider { get; }
		public ContactPoint2D[] contacts { get; }
		internal Collision2D(Collider2D other, Vector2 point) {
			collider = other;
			contacts = new[] { new ContactPoint2D { point = point } };
		}
	}

	public struct ContactPoint2D {
		public Vector2 point { get; internal set; }
	}
}
