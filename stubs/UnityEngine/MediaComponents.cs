// Stands in for Unity's render and physics components (Camera, Canvas, CanvasGroup, SpriteRenderer, TrailRenderer, Rigidbody, Rigidbody2D, Gizmos): they keep their values and draw nothing.
namespace UnityEngine {
	public class Camera : Behaviour {
		// The first enabled camera in the scene (the scene has no tags to mark "MainCamera").
		public static Camera main { get { return EngineHost.FindAll<Camera>().Find(c => c.enabled); } }

		// Screen and world share x and y (one world unit a pixel); the ray looks along +z from the camera's depth.
		public Ray ScreenPointToRay(Vector3 pos) { return new Ray(new Vector3(pos.x, pos.y, transform.position.z), Vector3.forward); }

		public Vector3 WorldToScreenPoint(Vector3 pos) { return new Vector3(pos.x, pos.y, pos.z - transform.position.z); }
	}

	public class Canvas : Behaviour {
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TrailRenderer : Component {
		public void Clear() { }
	}

	public class Rigidbody : Component {
	}

	public class Rigidbody2D : Component {
		public float rotation;
	}

	public static class Gizmos {
		public static Color color;

		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
