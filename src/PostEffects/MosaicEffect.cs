/*
 * A camera image effect that blits the frame through a mosaic material driven by step. Once step
 * reaches OrthoIso.Var.MosaicStepMax, the frame is copied unchanged. The material is built once
 * and shared by every instance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MosaicEffect : MonoBehaviour {

	public float step = 150f;
	private static Material _mosaicEffectMat;
	public bool needBlur = false;
	private static Material MosaicEffectMat {
		get {
			if (_mosaicEffectMat == null)
			{
				_mosaicEffectMat = PostEffectUtility.GenerateMaterial(Shader.Find("OrthoIsoPostEffect/MosaicEffect"));
			}
			return _mosaicEffectMat;
		}
	}

	public void SetStep(float _step)
	{
		step = _step;
		// needBlur is true only below the maximum step.
		needBlur = _step < OrthoIso.Var.MosaicStepMax;
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		// step is sent every frame even when the plain copy is used.
		MosaicEffectMat.SetFloat("_step",step);
		if (needBlur)
		{
			Graphics.Blit(source, destination, MosaicEffectMat);
		}
		else
		{
			Graphics.Blit(source, destination);
		}
	}
}
