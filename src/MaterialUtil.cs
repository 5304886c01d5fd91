/*
 * Switches Unity materials between four blend setups, and frees or copies textures. Each rendering
 * mode writes the render queue, blend factors, depth writing and three alpha keywords together,
 * leaving at most one keyword on. Textures can be shrunk to one pixel before destruction. They can
 * also be copied, either by raw bytes from a readable source or by drawing through a temporary
 * render texture when the source has no CPU copy.
 */
using UnityEngine;

public class MaterialUtil
{
    /// <summary>
    /// One byte is exactly the data size of the 1x1 Alpha8 texture that DoReleaseTextureData
    /// resizes to.
    /// </summary>
    private static readonly byte[] sEmptyTextureDatas = new byte[1];

    public static void SetMaterialRenderingMode(Material material, RenderingMode renderingMode)
    {
        // Any RenderingMode value outside these four cases leaves the material untouched.
        switch (renderingMode)
        {
            case RenderingMode.Opaque:
                material.renderQueue = -1;
                material.SetInt("_SrcBlend", 1);
                material.SetInt("_DstBlend", 0);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                break;
            case RenderingMode.Cutout:
                material.renderQueue = 2450;
                material.SetInt("_SrcBlend", 1);
                material.SetInt("_DstBlend", 0);
                material.SetInt("_ZWrite", 1);
                material.EnableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                break;
            case RenderingMode.Fade:		// Old school alpha-blending mode, fresnel does not affect amount of transparency
                material.renderQueue = 3000;
                material.SetInt("_SrcBlend", 5);
                material.SetInt("_DstBlend", 10);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                break;
            case RenderingMode.Transparent:	// Physically plausible transparency mode, implemented as alpha pre-multiply
                material.renderQueue = 3000;
                material.SetInt("_SrcBlend", 1);
                material.SetInt("_DstBlend", 10);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                break;
        }
    }

    public static void DoReleaseTextureData(Texture2D texture, bool readable)
    {
        if (texture == null)
        {
            return;
        }
        if (readable)
        {
            // Textures already 1x1 are left alone. Larger ones are replaced by a single Alpha8
            // pixel, and Apply with makeNoLongerReadable true also drops the CPU-side copy.
            if (texture.width > 1 || texture.height > 1)
            {
                texture.Resize(1, 1, TextureFormat.Alpha8, false);
                texture.LoadRawTextureData(sEmptyTextureDatas);
                texture.Apply(true, true);
            }
        }
    }

    public static void DestroyTexture(Texture2D texture, bool readable)
    {
        if (texture == null)
        {
            return;
        }

        if (readable)
        {
            DoReleaseTextureData(texture, readable);
        }
        Object.Destroy(texture);
    }

    public static Texture2D CopyTexture(Texture2D texture, bool dstReadable)
    {
        // GetRawTextureData needs a readable source. The copy keeps the source size and format but
        // is created without mipmaps.
        Texture2D dstTexture = new Texture2D(texture.width, texture.height, texture.format, false, true);

        var rawTextureData = texture.GetRawTextureData();
        dstTexture.LoadRawTextureData(rawTextureData);
        // Passing !dstReadable makes the copy non-readable unless the caller asked for CPU access.
        dstTexture.Apply(true, !dstReadable);

        return dstTexture;
    }

    public static Texture2D CopyNonReadableTexture(Texture2D texture, bool hasAlpha, bool dstReadable)
    {
        TextureFormat texFormat = hasAlpha ? TextureFormat.ARGB32 : TextureFormat.RGB24;
        Texture2D dstTexture = new Texture2D(texture.width, texture.height, texFormat, false);

        RenderTexture rt = RenderTexture.GetTemporary(texture.width, texture.height, 0);
        Graphics.Blit(texture, rt);

        RenderTexture old = RenderTexture.active;
        // ReadPixels reads from the active render texture, so rt must be made active here. The
        // previous target is restored and the temporary released afterwards.
        RenderTexture.active = rt;
        dstTexture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        dstTexture.Apply(true, !dstReadable);

        RenderTexture.active = old;
        RenderTexture.ReleaseTemporary(rt);
        return dstTexture;
    }
}
