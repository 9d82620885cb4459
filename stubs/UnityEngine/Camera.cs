// Engine stand-in: Camera, with Unity's projection maths on its transform (headless replacement for Unity's: looks along +z, screen origin bottom-left).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool orthographic;
		public float depth;
		public int cullingMask = -1;
		float aspectSet = -1f;

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.objects)
					if (go.CompareTag("MainCamera") && go.activeInHierarchy)
						foreach (Component c in go.components)
							if (c is Camera cam && !cam.destroyed && cam.enabledFlag) return cam;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		/// <summary>Every enabled camera on an active object.</summary>
		public static Camera[] allCameras
		{
			get
			{
				var list = new System.Collections.Generic.List<Camera>();
				foreach (GameObject go in Host.objects)
					if (go.activeInHierarchy)
						foreach (Component c in go.components)
							if (c is Camera cam && !cam.destroyed && cam.enabledFlag) list.Add(cam);
				return list.ToArray();
			}
		}

		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public float aspect { get { return aspectSet > 0f ? aspectSet : (float)Screen.width / Screen.height; } set { aspectSet = value; } }

		// Half the view's height at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight { get { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight * (orthographic ? 1f : p.z);
			return new Vector3(0.5f + p.x / (h * aspect) * 0.5f, 0.5f + p.y / h * 0.5f, p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight * (orthographic ? 1f : position.z);
			var p = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * p;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }

		/// <summary>From the near plane, away from the camera (along forward when orthographic).</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		/// <summary>Whether the view frustum holds any of the box (a box outside one of the six planes is not seen).</summary>
		internal bool Sees(Bounds b)
		{
			float h = HalfHeight, w = h * aspect;
			Vector4[] planes = orthographic
				? new[] { new Vector4(1, 0, 0, w), new Vector4(-1, 0, 0, w), new Vector4(0, 1, 0, h), new Vector4(0, -1, 0, h), new Vector4(0, 0, 1, -nearClipPlane), new Vector4(0, 0, -1, farClipPlane) }
				: new[] { new Vector4(1, 0, w, 0), new Vector4(-1, 0, w, 0), new Vector4(0, 1, h, 0), new Vector4(0, -1, h, 0), new Vector4(0, 0, 1, -nearClipPlane), new Vector4(0, 0, -1, farClipPlane) };
			foreach (Vector4 pl in planes)
			{
				Vector3 n = transform.rotation * new Vector3(pl.x, pl.y, pl.z);
				float d = pl.w - Vector3.Dot(n, transform.position);
				float reach = Vector3.Dot(n, b.center) + Mathf.Abs(n.x) * b.extents.x + Mathf.Abs(n.y) * b.extents.y + Mathf.Abs(n.z) * b.extents.z;
				if (reach + d < 0f) return false;
			}
			return true;
		}
	}
}
