/*
 * Shared helpers for screen effects: a material factory that returns null rather than a material
 * when the shader is missing or unsupported, and a separable Gaussian blur that runs at reduced
 * resolution using a lazily created blur material.
 */
using UnityEngine;

public static class PostEffectUtility
{
    #region 传进一个shader来构建一个新Material，并开启这个新Material的无法剔除

    /// <summary>
    /// 传进一个shader来构建一个新Material，并开启这个新Material的无法剔除
    /// </summary>
    public static Material GenerateMaterial(Shader shader)
    {
        if (shader == null)
        {
            return null;
        }

        if (shader.isSupported == false)
        {
            //如果这个shader不被显卡支持
            return null;
        }

        Material material = new Material(shader);
        // DontSave keeps the runtime material out of saved scenes and out of unused-asset
        // unloading.
        material.hideFlags = HideFlags.DontSave;

        if (material)
        {
            return material;
        }
        else
        {
            return null;
        }
    }
    #endregion
    /// <summary>
    /// Created on the first blur and kept for all later calls.
    /// </summary>
    private static Material _gaussianBlurMat;
    private static Material GaussianBlurMat
    {
        get
        {
            if(_gaussianBlurMat == null)
            {
                _gaussianBlurMat = GenerateMaterial(Shader.Find("OrthoIsoPostEffect/GaussianBlur"));
            }
            return _gaussianBlurMat;
        }
    }

    /// <summary>
    /// Each right shift halves the size, so a 1920 wide source with downSample 2 blurs at 480.
    /// Every iteration does a vertical pass and then a horizontal pass, which leaves the result in
    /// tempBuf1; with iteration 0 the call only downsamples and copies.
    /// </summary>
    public static void  GaussianBlur(RenderTexture source, RenderTexture destination, float blurRadius, int downSample, int iteration)
    {
        RenderTexture tempBuf1 = RenderTexture.GetTemporary(source.width >> downSample, source.height >> downSample, 0, source.format);
        RenderTexture tempBuf2 = RenderTexture.GetTemporary(source.width >> downSample, source.height >> downSample, 0, source.format);

        Graphics.Blit(source, tempBuf1);
        for (int i = 0; i < iteration; i++)
        {
            GaussianBlurMat.SetVector("_offsets", new Vector4(0, blurRadius, 0, 0));
            Graphics.Blit(tempBuf1, tempBuf2, GaussianBlurMat);
            GaussianBlurMat.SetVector("_offsets", new Vector4(blurRadius, 0, 0, 0));
            Graphics.Blit(tempBuf2, tempBuf1, GaussianBlurMat);
        }
        Graphics.Blit(tempBuf1, destination);

        // Temporary textures go back to the pool on every call.
        RenderTexture.ReleaseTemporary(tempBuf1);
        RenderTexture.ReleaseTemporary(tempBuf2);
    }
}
