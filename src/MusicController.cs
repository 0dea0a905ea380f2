/*
 * Plays soundtrack layers back to back by alternating two AudioSources on the DSP clock. Until
 * initiate is set, the next start time stays a quarter second ahead. After that, each time game
 * turns true the layer rises by one, up to the last clip, and each clip is queued to begin exactly
 * when the previous one ends.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicController : MonoBehaviour {

    public AudioClip[] clips = new AudioClip[6];

    public AudioSource[] audioSources = new AudioSource[2];

    public GameController gameController;

    public AudioMixerGroup audioMixer;

    public double nextEventTime;
    public bool initiate;

    public int currentMusicLayer;

    int toggle;

	bool alreadyUpgraded;

	// Use this for initialization
	void Start () {
        gameController = GetComponent<GameController>();

        for (int i = 0;i<2;i++){
            audioSources[i] = gameObject.AddComponent<AudioSource>();
            audioSources[i].outputAudioMixerGroup = audioMixer;
        }

		for (int i = 0; i < 6; i++)
		{
			string clipPath = "Soundtracks/Layer" + i;
			clips[i] = Resources.Load(clipPath) as AudioClip;
		}
    }
	
	// Update is called once per frame
	void Update () {
        if (!initiate)
        {
            nextEventTime = AudioSettings.dspTime + 0.25;
        }
        else
        {
			if (gameController.game)
			{
				// alreadyUpgraded limits the step-up to once per stretch of game being true; it
				// clears when game goes false.
				if(!alreadyUpgraded)
				{
					currentMusicLayer = Mathf.Clamp(currentMusicLayer + 1, 0, clips.Length-1);
					alreadyUpgraded = true;
				}
			}
			else
			{
				if (alreadyUpgraded)
				{
					alreadyUpgraded = false;
				}
			}

            // Queues the next clip half a second early. A clip's length is samples / frequency, so
            // 441000 samples at 44100 Hz moves the schedule forward 10 s, and toggle then switches
            // to the other source.
            if (AudioSettings.dspTime > nextEventTime - 0.5)
            {
                audioSources[toggle].clip = clips[currentMusicLayer];
                audioSources[toggle].PlayScheduled(nextEventTime);
                double duration = (double)audioSources[toggle].clip.samples / audioSources[toggle].clip.frequency;
                nextEventTime += duration;
                toggle = 1 - toggle;
            }
        }
	}
}
