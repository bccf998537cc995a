// Stand-in for UnityEngine.Texture, RenderTexture and Graphics (Unity engine, not available here): textures only know their size and format; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// ReleaseTemporary puts textures here until a matching GetTemporary call takes them back.
        /// Unity also drops pooled textures left unused for a few frames, but this list never does.
        /// </summary>
        static readonly List<RenderTexture> s_Free = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        // Frees the texture's memory on the GPU; the stand-in holds none.
        public void Release() { }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            int i = s_Free.FindIndex(t => t != null && t.width == width && t.height == height && t.depth == depthBuffer && t.format == format);
            if (i < 0)
            {
                return new RenderTexture(width, height, depthBuffer, format);
            }
            RenderTexture found = s_Free[i];
            s_Free.RemoveAt(i);
            return found;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_Free.Contains(temp))
            {
                s_Free.Add(temp);
            }
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            if (mat == null)
            {
                throw new ArgumentNullException(nameof(mat));
            }
        }

        public static void ExecuteCommandBuffer(CommandBuffer buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }
        }
    }
}
