// Stand-in for UnityEngine.Rendering.CommandBuffer and RenderTargetIdentifier (Unity engine, not available here): commands are accepted but nothing is drawn.
namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        internal readonly Texture texture;

        public RenderTargetIdentifier(Texture tex)
        {
            texture = tex;
        }

        public static implicit operator RenderTargetIdentifier(RenderTexture tex) => new RenderTargetIdentifier(tex);
    }

    public class CommandBuffer
    {
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1) { }
        // Frees the buffer's native resources; the stand-in holds none.
        public void Release() { }
    }
}
