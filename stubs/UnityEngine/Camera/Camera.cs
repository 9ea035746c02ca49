// Stand-in for Unity's Camera and Screen (not the engine): no rendering; a perspective camera's maths (vertical field of view,
// aspect from the screen size) that maps between world, viewport and screen points through the camera's transform, which looks
// along its forward axis. The screen size is set by the host (1920x1080 by default).
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        static Screen()
        {
            UnityHost.resetting += () => SetSize(1920, 1080);
        }

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        internal static void SetSize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get { return Object.AllLive<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>Texture the camera renders into (kept only; nothing is rendered).</summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>Width over height of the screen.</summary>
        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        private float TanHalfFov
        {
            get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        /// <summary>Viewport point (0..1 across the view, bottom left 0,0); z is the distance in front of the camera in world units.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = TanHalfFov;
            return new Vector3(
                0.5f + 0.5f * local.x / (local.z * tan * aspect),
                0.5f + 0.5f * local.y / (local.z * tan),
                local.z);
        }

        /// <summary>Screen point in pixels (bottom left 0,0); z is the distance in front of the camera in world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        /// <summary>Ray from the near plane through the screen point (pixels; z is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0f));
        }

        private Ray ViewportPointToRay(Vector3 position)
        {
            float tan = TanHalfFov;
            Vector3 local = new Vector3((position.x * 2f - 1f) * tan * aspect, (position.y * 2f - 1f) * tan, 1f);
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * (local * nearClipPlane), rotation * local);
        }
    }
}
