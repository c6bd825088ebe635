using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// On the game camera: the per-style camera look and the short chromatic flash.
public class PBCameraEffectController : MonoBehaviour {
	public static PBCameraEffectController Instance;
	// index = style - 1; the style's own effects are on, the others off
	public List<Behaviour> styleEffects = new List<Behaviour>();
	public Behaviour chromaticEffect;
	public int currentStyle;

	void Awake(){
		Instance = this;
	}

	public void TryStyleForLevel(int level){
		ApplyStyle(BLogicController.Instance.GetStyleForLevel(level));
	}

	public void setStyle5(){
		ApplyStyle(5);
	}

	void ApplyStyle(int style){
		currentStyle = style;
		for(int i = 0; i < styleEffects.Count; i++){
			if(styleEffects[i]){
				styleEffects[i].enabled = i == style - 1;
			}
		}
	}

	public void ChromaticEffectForDuration(float seconds){
		if(chromaticEffect){
			StartCoroutine(IEChromaticEffect(seconds));
		}
	}

	IEnumerator IEChromaticEffect(float seconds){
		chromaticEffect.enabled = true;
		yield return new WaitForSeconds(seconds);
		chromaticEffect.enabled = false;
	}
}
