/*
 * Full-screen post effect that runs the shared Gaussian blur while needBlur is set and otherwise
 * copies the frame unchanged; SetBlur and ToggleBlur switch it at runtime.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenBlur : MonoBehaviour
{
    public bool needBlur;
    public float blurRadius = 1;
    public int downSample = 2;
    public int iteration = 1;


    public void SetBlur(bool blur)
    {
        needBlur = blur;
    }

    public void ToggleBlur()
    {
        needBlur = !needBlur;
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (needBlur)
        {
            PostEffectUtility.GaussianBlur(source, destination, blurRadius, downSample, iteration);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }

}
