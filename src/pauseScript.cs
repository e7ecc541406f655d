/*
 * While an interstitial ad is showing, mutes every AudioSource that was not already muted, and
 * unmutes only those when the ad closes. The object persists across scene loads, so this works in
 * every scene.
 */
using UnityEngine;
using AmazingMethods;
using System.Linq;
using System.Collections.Generic;

public class pauseScript : MonoBehaviour {
    public List<AudioSource> listOfAudio;
    public List<AudioSource> listOfMuteAudio;
    public bool onStart;
    public bool state;

    void Awake()
    {
        // Each handler is added twice here and removed twice in OnDestroy, so the counts match.
        // The second Impression call is stopped by the state guard in OnPause.
        AMEvents.Ad.Interstitial.Impression += OnPause;
        AMEvents.Ad.Interstitial.Closed += OffPause;
        AMEvents.Ad.Interstitial.Impression += OnPause;
        AMEvents.Ad.Interstitial.Closed += OffPause;

    }

    void Start () {
        DontDestroyOnLoad(this.gameObject);
	}
	  public void OffPause()
    {
        state = false;
        for(int i=0; i<listOfMuteAudio.Count;i++)
        {
            if(listOfMuteAudio[i]!=null)
            listOfMuteAudio[i].mute = false;
        }
           
     }

    public void OnPause()
    {
      // The guard keeps a repeat impression from clearing the remembered list. Only sources muted
      // here are recorded, so sources the game had already muted stay muted after OffPause.
      if (!state)
        {
            state = true;
            listOfAudio.Clear();
            listOfMuteAudio.Clear();
            listOfAudio = FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().ToList();
            for (int i = 0; i < listOfAudio.Count; i++)
            {
                if (listOfAudio[i].mute == false)
                {
                    listOfAudio[i].mute = true;
                    listOfMuteAudio.Add(listOfAudio[i]);

                }

            }
        }
    }
    void Update () {
        // G and H trigger the same pause and unpause handlers from the keyboard.
        if (Input.GetKeyDown(KeyCode.G))
        {
                OnPause();
        }
        if (Input.GetKeyDown(KeyCode.H))
        {
                OffPause();
        }
    }
    void OnDestroy()
    {
        AMEvents.Ad.Interstitial.Impression -= OnPause;
        AMEvents.Ad.Interstitial.Closed -= OffPause;
        AMEvents.Ad.Interstitial.Impression -= OnPause;
        AMEvents.Ad.Interstitial.Closed -= OffPause;
    }


}
