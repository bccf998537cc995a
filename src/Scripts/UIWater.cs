/*
 * Animates a ripple on a RawImage shader. Every 4 seconds it picks a random origin in the middle
 * 60% of the image, and each frame it sends elapsed time times waveSpeed as the current wave
 * distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWater : MonoBehaviour
{
    //contain UI RawImage shader
    Material m_mat;

    public float waveSpeed = 0.3f;
    Vector4 startPos = new Vector4(0.5f, 0.5f, 0, 0);
    float waveStartTime;

    void Awake()
    {
        var image = GetComponent<RawImage>();
        // Copies the material so property changes affect only this image, and OnDestroy frees the
        // copy.
        m_mat = image.material = Instantiate(image.material);
        InvokeRepeating("RandomClick", 0, 4);
    }



    void OnDestroy()
    {
        Destroy(m_mat);
    }

    void RandomClick()
    {
        startPos.x = Random.Range(0.2f, 0.8f);
        startPos.y = Random.Range(0.2f, 0.8f);
        m_mat.SetVector("_startPos", startPos);
        waveStartTime = Time.time;
    }

    void Update()
    {
        // With waveSpeed 0.3, two seconds after a new origin the distance is 0.6.
        var curWaveDis = (Time.time - waveStartTime) * waveSpeed;
        m_mat.SetFloat("_curWaveDis", curWaveDis);

    }

}
