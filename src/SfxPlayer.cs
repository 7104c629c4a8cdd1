/*
 * Plays one-shot sound effects through one persistent player, with an on/off switch kept in
 * PlayerPrefs. Instance spawns the AudioPlayer prefab when no player exists and relies on the
 * spawned object's Awake setting instance before Instantiate returns.
 */
using UnityEngine;
using ThreadUnity;

public class SfxPlayer : MonoBehaviour
{

	static SfxPlayer instance;

	bool soundActive;
				
	AudioSource audioSource;

	public static SfxPlayer Instance {
		get {
			if (instance == null) {
				Instantiate (PrefabList.Load ("AudioPlayer"));
			}
			return instance;
		}
	}

	public bool SoundActive {
			get {
					return soundActive;
			}
			
			set {
					soundActive = value;
					// Stored as 1 or 0 to match the read in Awake.
					PlayerPrefs.SetInt ("soundActive", soundActive ? 1 : 0);
					PlayerPrefs.Save ();
			}
	}

	public void Awake ()
	{
			// A missing key defaults to 1, so sound starts on.
			soundActive = PlayerPrefs.GetInt ("soundActive", 1) == 1;
						instance = this;
						// Keeps the player across scene loads so the cached instance stays valid.
						DontDestroyOnLoad (this);
						audioSource = GetComponent<AudioSource> ();
	}

	public void PlaySfx (AudioClip audioClip)
	{
			if (soundActive == true) {
					ThreadsManager.ExecInMainThread (() => {
							audioSource.PlayOneShot (audioClip);
					}, true, false);
			}
	}

};
