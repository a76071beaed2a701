/*
 * Holds inspector settings for a material index, UV rate and texture name, while its Awake and
 * LateUpdate bodies are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeightLightSliderUVMove : MonoBehaviour {

    public int materialIndex = 0;
    public Vector2 uvAnimationRate = new Vector2( 0.0f, 1.0f );
    public string textureName = "_MainTex";

    Vector2 uvOffset = Vector2.zero;

    private Renderer rendererUV;

    void Awake()
    {
    }
    void LateUpdate() 
    {
    }
}
