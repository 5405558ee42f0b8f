// Stand-in for UnityEngine's Camera (engine): Camera.main by the MainCamera tag, perspective and orthographic projection for the
// screen, viewport and world conversions and rays; rendering members are inert.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float m_Aspect;
		bool m_AspectSet;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public DepthTextureMode depthTextureMode = DepthTextureMode.None;
		public RenderTexture targetTexture;

		// The first enabled camera, on an active object, tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach(Camera cam in FindObjectsOfType<Camera>())
				{
					if(cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
				}
				return null;
			}
		}

		// Normalised viewport rect on the screen.
		public Rect rect
		{
			get { return m_Rect; }
			set { m_Rect = value; }
		}

		public Rect pixelRect
		{
			get
			{
				float w = Screen.width, h = Screen.height;
				return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
			}
			set
			{
				float w = Screen.width, h = Screen.height;
				m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public float aspect
		{
			get
			{
				if(m_AspectSet) return m_Aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set
			{
				m_Aspect = value;
				m_AspectSet = true;
			}
		}

		// Camera pose without scale: camera space has +Z along transform.forward.
		Matrix4x4 CameraToWorld() { return Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one); }

		// Viewport point (0..1 on x and y) of a camera-space point; z stays the distance along forward.
		Vector3 CameraSpaceToViewport(Vector3 local)
		{
			if(orthographic)
			{
				float h = orthographicSize;
				float w = h * aspect;
				return new Vector3(0.5f + local.x / (2f * w), 0.5f + local.y / (2f * h), local.z);
			}
			float tanHalf = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
			float z = local.z;
			if(Math.Abs(z) < 1e-7f) z = z < 0f ? -1e-7f : 1e-7f;
			return new Vector3(0.5f + local.x / (2f * tanHalf * aspect * z), 0.5f + local.y / (2f * tanHalf * z), local.z);
		}

		Vector3 ViewportToCameraSpace(Vector3 v)
		{
			if(orthographic)
			{
				float h = orthographicSize;
				float w = h * aspect;
				return new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
			}
			float tanHalf = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
			return new Vector3((v.x - 0.5f) * 2f * tanHalf * aspect * v.z, (v.y - 0.5f) * 2f * tanHalf * v.z, v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = CameraToWorld().inverse.MultiplyPoint3x4(position);
			return CameraSpaceToViewport(local);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return CameraToWorld().MultiplyPoint3x4(ViewportToCameraSpace(position));
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// Rays start on the near plane; perspective rays leave from the eye, orthographic ones run along forward.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		// Rendering: nothing is drawn.
		public void Render() { }
	}
}
