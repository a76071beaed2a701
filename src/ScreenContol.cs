/*
 * Fades the Image on this object to or from opaque black, one coroutine per FadeIn or FadeOut
 * call, over about 1/fadeSpeed seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScreenContol : MonoBehaviour
{
    Image 			img;
    public float			fadeSpeed;
    
    // Use this for initialization
    void Start ()
    {
        img = GetComponent<Image>();
    }
    
    public void FadeOut()
    {
        StartCoroutine(ScreenControl(true));
    }
    
    public void FadeIn()
    {
        StartCoroutine(ScreenControl(false));
    }
    
    IEnumerator ScreenControl(bool OnOff)
    {
        float value = 0f;
        float alpha = 0f;

        if(false == OnOff)
        {
        	alpha = 1f;
        }
        
        do
        {
        	yield return null;
        	
        	// value grows by deltaTime × fadeSpeed, so with fadeSpeed 2 at 60 fps it gains about
        	// 0.033 a frame and the fade ends after roughly 30 frames.
        	value += Time.deltaTime * fadeSpeed;
        	
        	if(OnOff)
        	{
	        	alpha = value;
			}
			else
			{
				alpha = 1f - value;
			}
	        
			img.color = new Vector4(0f, 0f, 0f, alpha);
	
			if(value >= 1f)
			{
				break;
			}
        }
        while(value < 1f);
    }
}
