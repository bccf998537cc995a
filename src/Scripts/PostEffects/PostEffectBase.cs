/*
 * A base class for camera image effects. It builds a material from the assigned shader the first
 * time _Material is read and destroys it with the component. GenerateMaterial returns null for a
 * missing or unsupported shader, so _Material can be null.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]

[ExecuteInEditMode]
public class PostEffectBase : MonoBehaviour {

	public Shader shader;
	private Material _material;

	public Material _Material
	{
		get
		{
			if (_material == null)
			{
				_material = GenerateMaterial(shader);
			}
			return _material;
		}
	}

	void OnDestroy()
	{
		if (_material != null)
		{
			// DestroyImmediate also works in edit mode, where this component runs as well.
			DestroyImmediate(_material);
		}
	}

	protected Material GenerateMaterial(Shader shader)
	{
		if (shader == null)
		{
			return null;
		}
		if (!shader.isSupported)
		{
			return null;
		}
		Material material = new Material(shader);
		//新建的材料，要求其使用DontSave标记
		//目的在于临时变量，不保存到信息启动中
		material.hideFlags = HideFlags.DontSave;
		if (material)
		{
			return material;
		}
		return null;
	}
}
