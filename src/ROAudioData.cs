/*
 * Holds the game's clips and two audio sources, registers itself as the static Instance and
 * survives scene loads. Music plays by clip name and loops; effects play one-shot on effectSource,
 * optionally after a delay through a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The game's sounds; the first one loaded stays for the whole run.
public class ROAudioData : MonoBehaviour {
	public static ROAudioData Instance;

	public AudioClip woosh;
	public AudioClip buttonSound;
	public AudioClip intoGameSound;
	public AudioClip pushoutSound;
	public AudioClip pushhitSound;
	public AudioClip pushWrongSound;
	public AudioClip outofmovesSound;
	public AudioClip winSound;
	public AudioClip wingoupSound;
	public AudioClip nextButtonSound;

	public AudioSource backgroundMusic;
	public AudioSource effectSource;
	public List<AudioClip> musics = new List<AudioClip>();

	void Awake(){
		// Every Awake overwrites Instance, so the last ROAudioData to wake is the one other
		// scripts reach.
		Instance = this;
		DontDestroyOnLoad(gameObject);
		if(!effectSource){
			effectSource = gameObject.AddComponent<AudioSource>();
		}
	}

	void Start(){
		// Only the registered instance applies the saved volume settings, and it does so after
		// Awake has ensured effectSource exists.
		if(Instance == this){
			BLogicController.Instance.UpdateMusicAndSoundButtons();
		}
	}

	public void PlayMusic(string musicName){
		AudioClip clip = musics.Find(m => m && m.name == musicName);
		// Asking for the clip that is already playing leaves it running instead of restarting it;
		// an unknown name or a missing music source does nothing.
		if(!clip || !backgroundMusic || (backgroundMusic.clip == clip && backgroundMusic.isPlaying)){
			return;
		}
		backgroundMusic.clip = clip;
		backgroundMusic.loop = true;
		backgroundMusic.Play();
	}

	public void PlaySound(AudioClip clip){
		if(clip){
			effectSource.PlayOneShot(clip);
		}
	}

	public void PlaySoundAfterDelay(AudioClip clip, float delay){
		StartCoroutine(IEPlaySoundAfterDelay(clip, delay));
	}

	IEnumerator IEPlaySoundAfterDelay(AudioClip clip, float delay){
		yield return new WaitForSeconds(delay);
		PlaySound(clip);
	}
}
