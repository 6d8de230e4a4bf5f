/*
 * Shows a coloured overlay at a given alpha and fades it out in Update at speed alpha units per
 * second, then deactivates it; FlashAlpha(1, 2.5f, white) fades out in 0.4 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFlash : MonoBehaviour {
	public CanvasGroup myCG;
	public Image myCanvas;
	bool flash;
	float flashSpeed = 1f;
	Color flashColor = Color.white;
	
	void Start(){	
		myCG.alpha = 0f;	
	}
	
	void Update(){	
		if(flash){
			myCG.gameObject.SetActive(true);
			myCG.alpha = myCG.alpha - Time.deltaTime * flashSpeed;			
			if(myCG.alpha <= 0){
				myCG.alpha = 0;
				flash = false;
				myCG.gameObject.SetActive(false);
			}				
		}
	}
	
	public void FlashAlpha(float alpha, float speed, Color color){		
		flash = true;
		flashSpeed = speed;
		flashColor = color;
		myCanvas.color = color;
		myCG.alpha = alpha;
	}
}
