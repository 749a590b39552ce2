// Stand-in for the Unity engine (UnityEngine): renderers, mesh filter and cameras; a camera fills its target with its background colour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;
        [NonSerialized] private bool own;

        /// <summary>This renderer's own copy of the shared material, made at first use.</summary>
        public Material material
        {
            get
            {
                if (!own) sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                own = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; own = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> cams = new List<Camera>();
        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;

        static Camera()
        {
            Engine.Resetting += () => { cams.Clear(); RenderTexture.active = null; GL.custom = false; };
        }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in cams)
                    if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>Fills the target texture (or the screen) with the background colour.</summary>
        public void Render()
        {
            (targetTexture != null ? targetTexture.pix : Screen.Buffer).Fill(backgroundColor);
        }

        /// <summary>The frame's drawing: each enabled camera with a target renders into it, then the main camera fills the screen;
        /// the screen is the active target again afterwards.</summary>
        internal static void RenderScreen()
        {
            foreach (Camera c in cams)
                if (c != null && c.isActiveAndEnabled && c.targetTexture != null) c.Render();
            Camera m = main;
            if (m != null && m.targetTexture == null) m.Render();
            RenderTexture.active = null;
            GL.custom = false;
        }

        private void OnEnable() { cams.Add(this); }
        private void OnDisable() { cams.Remove(this); }
    }
}
