// Stand-in for UnityEngine.Rendering enums, UnityEngine.Assertions.Assert and UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion (Unity engine and Standard Assets): plain values.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }

    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        /// <summary>
        /// Throws on failure in every build here, unlike Unity, which by default logs the failed
        /// assertion instead of throwing.
        /// </summary>
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new System.Exception(message ?? "Assertion failed: expected true");
            }
        }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
        public Shader m_SSAOShader;
        public Texture2D m_RandomTexture;
        public float m_Radius = 0.4f;
        public float m_OcclusionIntensity = 1.5f;
        public int m_Blur = 2;
        public int m_Downsampling = 2;
        public float m_OcclusionAttenuation = 1.0f;
        public float m_MinZ = 0.01f;
    }
}
