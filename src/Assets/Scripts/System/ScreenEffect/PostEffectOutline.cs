/*
 * Draws an outline around chosen meshes as a screen post effect. A command buffer clears
 * outlineBaseTexture to black, draws every listed MeshRenderer with the base material, then draws
 * the player's SkinnedMeshRenderers with the remove material. Each frame OnRenderImage matches
 * both textures to the screen size and rebuilds the buffer when needed. It then sets a global view
 * flag, runs the buffer, blurs the mask into outlineBlurred and blits that through the outline
 * material. AddToList and RemoveFromList edit the renderer list and re-record the buffer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Sirenix.OdinInspector;

[ExecuteInEditMode]
public class PostEffectOutline : MonoBehaviour
{
    /// <summary>
    /// Set in Start; while it is null, InitCommandBuffer records nothing.
    /// </summary>
    private PlayerController player;

    public Color outlineColor = Color.blue;
    [Range(0, 0.1f)]
    public float blurRadius = 0.1f;
    [Range(0, 10)]
    public int downSample = 1;
    [Range(1, 10)]
    public int iteration = 1;
    [Range(0, 1f)]
    public float cutoff = 0.2f;
    public Material _outlineBaseMat;
    public Material _outlineBaseRemoveMat;
    public Material _outlineMat;

    public List<MeshRenderer> outlineRenderers = new List<MeshRenderer>();

    /// <summary>
    /// Targets outlineBaseTexture directly, so it is dropped whenever that texture is recreated.
    /// </summary>
    private CommandBuffer cmdBuf;

    [InlineEditor(InlineEditorModes.LargePreview)]
    [ShowInInspector]
    RenderTexture outlineBaseTexture;
    [ShowInInspector, InlineEditor(InlineEditorModes.LargePreview)]
    RenderTexture outlineBlurred;

    /// <summary>
    /// A material assigned in the inspector is used as is; otherwise one is generated on first
    /// access, and only this one gets instancing enabled.
    /// </summary>
    public Material OutLineBaseMat
    {
        get
        {
            if (_outlineBaseMat == null)
            {
                _outlineBaseMat = PostEffectUtility.GenerateMaterial(Shader.Find("OrthoIsoPostEffect/OutlineBase"));
                _outlineBaseMat.enableInstancing = true;
            }
            return _outlineBaseMat;
        }
    }
    
    public Material OutLineBaseRemoveMat
    {
        get
        {
            if (_outlineBaseRemoveMat == null)
            {
                _outlineBaseRemoveMat = PostEffectUtility.GenerateMaterial(Shader.Find("OrthoIsoPostEffect/OutlineBaseRemove"));
            }
            return _outlineBaseRemoveMat;
        }
    }

    public Material OutLineMat
    {
        get
        {
            if (_outlineMat == null)
            {
                _outlineMat = PostEffectUtility.GenerateMaterial(Shader.Find("OrthoIsoPostEffect/DrawOutline"));
            }
            return _outlineMat;
        }
    }

    /// <summary>
    /// Returns early, keeping any previous buffer, until both the mask texture and the player
    /// exist; list edits made before then only take effect once a later call records a buffer.
    /// </summary>
    void InitCommandBuffer()
    {
        if (outlineBaseTexture == null)
        {
            return;
        }

        if (player == null)
        {
            return;
        }

        cmdBuf?.Release();
        cmdBuf = new CommandBuffer();
        cmdBuf.SetRenderTarget(outlineBaseTexture);
        // Clearing to black on every execution leaves only this frame's draws in the mask.
        cmdBuf.ClearRenderTarget(true, true, Color.black);

        // Null entries, such as destroyed renderers, are skipped rather than recorded.
        foreach (var render in outlineRenderers)
        {
            if (render != null)
            {
                cmdBuf.DrawRenderer(render, OutLineBaseMat);
            }
        }
        
        // Queried at record time, so skinned renderers added to the player later are only drawn
        // after the next rebuild.
        foreach (var render in player.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            cmdBuf.DrawRenderer(render, OutLineBaseRemoveMat);
        }
    }

    private void Start()
    {
        player = PlayerController.Instance;
        SetRefs();
    }

    /// <summary>
    /// Property IDs keep their -1 defaults until this runs from Start.
    /// </summary>
    void SetRefs()
    {
        sceneTexId = Shader.PropertyToID("_SceneTex");
        colorId = Shader.PropertyToID("_Color");
        needRemoveOutlineId = Shader.PropertyToID("_NeedRemoveOutline");
        debugTexId = Shader.PropertyToID("_DebugTexture");
        InitCommandBuffer();
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // For example, a switch from 1920x1080 to 1280x720 recreates the mask and discards the
        // buffer that pointed at the old texture.
        if (outlineBaseTexture == null || outlineBaseTexture.width != source.width || outlineBaseTexture.height != source.height)
        {
            if (outlineBaseTexture != null)
            {
                outlineBaseTexture.Release();
            }
            outlineBaseTexture = new RenderTexture(source.width, source.height, 0, source.format);
            cmdBuf?.Release();
            cmdBuf = null;
        }

        if (outlineBlurred == null || outlineBlurred.width != source.width || outlineBlurred.height != source.height)
        {
            if (outlineBlurred != null)
            {
                outlineBlurred.Release();
            }
            outlineBlurred = new RenderTexture(source.width, source.height, 0, source.format);
        }

        // Builds the buffer the first time a correctly sized mask exists, including the case where
        // the call from Start returned early.
        if (cmdBuf == null)
        {
            InitCommandBuffer();
        }

        // Global shader value: 1 in the FRONT camera view, -1 in any other view.
        if (CameraController.Instance.currView == View.FRONT)
        {
            Shader.SetGlobalFloat(needRemoveOutlineId, 1);
        }
        else
        {
            Shader.SetGlobalFloat(needRemoveOutlineId, -1);
        }

        // With no buffer, for example while the player is missing, the mask is not redrawn this
        // frame.
        if (cmdBuf != null)
        {
            Graphics.ExecuteCommandBuffer(cmdBuf);
        }
        PostEffectUtility.GaussianBlur(outlineBaseTexture, outlineBlurred, blurRadius, downSample, iteration);
        OutLineMat.SetTexture(sceneTexId, source);
        OutLineMat.SetTexture("_BaseTex", outlineBaseTexture);
        OutLineMat.SetColor(colorId, outlineColor);
        OutLineMat.SetFloat("_CutOff", cutoff);
        Shader.SetGlobalTexture(debugTexId, outlineBaseTexture);

        // The blurred mask is the blit source, so the material reads the scene and the sharp mask
        // through the separate textures set above.
        Graphics.Blit(outlineBlurred, destination, OutLineMat);
    }

    /// <summary>
    /// Adds the MeshRenderers of the object and its children, skipping ones already listed; even a
    /// null object triggers a re-record.
    /// </summary>
    public void AddToList(GameObject go)
    {
        if(go != null)
        {
            MeshRenderer[] renders = go.GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer render in renders)
            {
                if (!outlineRenderers.Contains(render))
                {
                    outlineRenderers.Add(render);
                }
            }
        }
        InitCommandBuffer();
    }

    public void RemoveFromList(GameObject go)
    {
        if (go != null)
        {
            MeshRenderer[] renders = go.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer render in renders)
            {
                outlineRenderers.Remove(render);
            }
        }
        InitCommandBuffer();
    }

    /// <summary>
    /// Filled by SetRefs; -1 marks an ID that has not been looked up yet.
    /// </summary>
    private int sceneTexId = -1;
    private int debugTexId = -1;
    private int colorId = -1;
    private int needRemoveOutlineId = -1;
}
