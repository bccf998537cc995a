/*
 * Renders the scene a second time into an offscreen texture. Start sizes a render texture to the
 * screen's current resolution, applies the OrthoIso/DepthOnly replacement shader when it can be
 * found, and makes the camera draw into that texture. Before every render the camera copies the
 * main camera's pose and publishes the texture globally as _DepthTexture.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DepthCameraController : MonoBehaviour
{
    Camera depthCamera;
    Shader replacementShader;
    RenderTexture depthTexture;

    void Start()
    {
        depthCamera = GetComponent<Camera>();
        replacementShader = Shader.Find("OrthoIso/DepthOnly");
        var res = Screen.currentResolution;
        depthTexture = new RenderTexture(res.width, res.height, 20);

        if (replacementShader == null)
        {
            Debug.Log("cannot find replacement shader");
        }
        else
        {
            Debug.Log("setting replacement shader");
            depthCamera.SetReplacementShader(replacementShader, "RenderType");
        }

        depthCamera.targetTexture = depthTexture;
    }

    void OnDestroy()
    {
        if (depthTexture != null)
        {
            depthTexture.Release();
        }
    }

    void OnPreRender()
    {
        transform.position = CameraController.Instance.transform.position;
        transform.rotation = CameraController.Instance.transform.rotation;

        Shader.SetGlobalTexture("_DepthTexture", depthTexture);
    }
}
