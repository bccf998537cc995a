using UnityEngine;

[ExecuteInEditMode]
public class MosaicEffect : MonoBehaviour {

	public float step = 150f;
	private static Material _mosiacEffectMat;
	public bool needBlur = false;
	private static Material MossaicEffectMat {
		get {
			if (_mosiacEffectMat == null)
			{
				_mosiacEffectMat = PostEffectUtility.GenerateMaterial(Shader.Find("OrthoIsoPostEffect/MosaicEffect"));
			}
			return _mosiacEffectMat;
		}
	}

	public void SetStep(float _step)
	{
		step = _step;
		needBlur = _step < 500 ;
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		MossaicEffectMat.SetFloat("_step",step);
		if (needBlur)
		{
			Graphics.Blit(source, destination, MossaicEffectMat);
		}
		else
		{
			Graphics.Blit(source, destination);
		}
	}
}
