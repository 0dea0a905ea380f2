/*
 * Spawns one-shot effects (explosions with scattered debris, deflection plumes) and a three-part
 * aiming reticle. Start loads every prefab and sound clip from Resources and sets both spawn
 * guards. FixedUpdate clears the guards and the fragment counter on each physics step, so
 * explosionFX and deflectionFX can each fire at most once per step. Deflection plumes also wait
 * for a cooldown that FixedUpdate counts down. spawnReticle must run before updateReticle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FXController : MonoBehaviour
{

	public float reticleRotateSpeed = 1f;

	public List<AudioClip> boom = new List<AudioClip>();
	public GameObject explosion;
    public GameObject shockwave;
    public GameObject reticle;
    public GameObject reticleActive;
    public GameObject eta;
    public GameObject etaActive;
    public GameObject fragment;
    public GameObject deflectPlume;

    public int fragmentCount = 10;
    public float defaultDispersionForce = 20f;
    public float directionalForce = 10f;
    public float minVerticalVelocity = 5f;
    public float maxVerticalVelocity = 10f;
	public float deflectDelay = 0.1f;

	GameObject[] reticlePart = new GameObject[3];
	Material[] reticleMat = new Material[3];

	List<GameObject> fragmentTemp = new List<GameObject>();
    GameObject explosionTemp;
    GameObject shockwaveTemp;
    GameObject deflectPlumeTemp;
	
    Text etaText;
    AudioSource boomSource;

    // Setting up booleans so the VFX only spawn once.
    bool explodedAlready;
    bool plumedAlready;

    float timer;
    float deflectTimer;
    /// <summary>
    /// Counts the fragments spawned by the current explosion and also indexes fragmentTemp, so it
    /// must be 0 on entry, which the FixedUpdate reset and the once-per-step guard ensure.
    /// </summary>
    int loadedFragments;


	// Use this for initialization
	void Start () {
        // Reseeds Unity's global generator with a Perlin sample scaled by 100 and rounded, which
        // affects every later Random call, including the fragment scatter.
        Random.InitState(Mathf.RoundToInt(Mathf.PerlinNoise(Random.value + Random.value, Random.value + Random.value) * 100));

        explosion = Resources.Load("Effects/Explosion") as GameObject;
        shockwave = Resources.Load("Effects/Shockwave") as GameObject;
        reticle = Resources.Load("Prefabs/Reticle") as GameObject;
		fragment = Resources.Load("Prefabs/FXFragment") as GameObject;
		deflectPlume = Resources.Load ("Effects/DeflectVFX") as GameObject;
		eta = Resources.Load("Prefabs/ETAWarning") as GameObject;
		foreach (Object i in Resources.LoadAll("SFX/Quality", typeof(Object))) {
			boom.Add(Resources.Load("SFX/Quality/"+ i.name) as AudioClip);
        }
        explodedAlready = true;
        plumedAlready = true;
        reticleActive = null;
    }

    public void explosionFX(Transform VFXTransform, Vector3 VFXVelocity) 
    {
        
        if (!explodedAlready)
        {
            explosionTemp = Instantiate(explosion, VFXTransform.position, VFXTransform.rotation);
            explosionTemp.GetComponent<UnityEngine.Experimental.VFX.VisualEffect>().SetVector3("InertiaVelocity", VFXVelocity.normalized);

            boomSource = explosionTemp.GetComponent<AudioSource>();
            shockwaveTemp = Instantiate(shockwave, VFXTransform.position, VFXTransform.rotation);
			// Noise from the horizontal velocity, times the clip count, rounded and clamped to the
			// last index: with 4 clips, noise 0.9 gives 3.6, which rounds to 4 and clamps to 3.
			int selected = Mathf.Clamp(Mathf.RoundToInt(Mathf.Clamp01(Mathf.PerlinNoise(VFXVelocity.x, VFXVelocity.z)) * boom.Count), 0, boom.Count - 1);
			boomSource.clip = boom[selected];
			boomSource.Play();

			fragmentTemp.Clear();
            // A do-while body runs once before the test, so one fragment spawns even when
            // fragmentCount is 0 or less.
            do
            {
				// A random spread plus a push along the travel direction; the vertical part is
				// then clamped to the 5 to 10 default band, so debris flies upward.
				Vector3 dispersionForce = Random.insideUnitSphere * defaultDispersionForce + (VFXVelocity.normalized * directionalForce);
				dispersionForce.y = Mathf.Clamp(dispersionForce.y, minVerticalVelocity, maxVerticalVelocity);
                fragmentTemp.Add(Instantiate(fragment, VFXTransform.position, VFXTransform.rotation));
                fragmentTemp[loadedFragments].GetComponent<Rigidbody>().velocity = dispersionForce;
                Destroy(fragmentTemp[loadedFragments], 15);
                loadedFragments++;
			}while(loadedFragments < fragmentCount);
            Destroy(explosionTemp, 30);
            explodedAlready = true;
        }
    }

	public void deflectionFX(Transform VFXTransform, Vector3 VFXVelocity){
        
		// Needs both conditions: no plume yet this step, and a cooldown sitting at exactly zero.
		if (!plumedAlready & deflectTimer == 0)
		{
            deflectPlumeTemp = Instantiate(deflectPlume, VFXTransform.position, VFXTransform.rotation);
            deflectPlumeTemp.GetComponent<UnityEngine.Experimental.VFX.VisualEffect>().SetVector3("InertiaVelocity", VFXVelocity.normalized);
            // Speed / 40, kept between 0.5 and 4: a speed of 100 gives 2.5, and a speed of 10
            // gives 0.5.
            deflectPlumeTemp.GetComponent<UnityEngine.Experimental.VFX.VisualEffect>().SetFloat("InertiaMultiplier", Mathf.Clamp(Vector3.Magnitude(VFXVelocity) / 40f, 0.5f, 4.0f));
            Destroy(deflectPlumeTemp, 1.5f);
            plumedAlready = true;
            deflectTimer = Mathf.Clamp(deflectTimer + deflectDelay, 0.0f, deflectDelay);
		}	
	}

    public void resetTimer()
    {
        timer = 0;
    }

	public void spawnReticle(Transform targetObject)
	{
		reticleActive = Instantiate(reticle, new Vector3 (targetObject.position.x, 0f, targetObject.position.z), Quaternion.identity);

		for (int i = 0; i < reticlePart.Length; i++)
		{
			reticlePart[i] = reticleActive.transform.Find(i.ToString()).gameObject;
			reticlePart[i].transform.localPosition = new Vector3(0f, 1f, 3f);
			reticleMat[i] = reticlePart[i].transform.Find("Arrow").gameObject.GetComponent<MeshRenderer>().material;
			reticleMat[i].SetFloat("_Detection", 0.0f);
		}

	}
		
	public void updateReticle(Transform targetObject, Vector3 pointTowardsPos, float reticleZoom, float reticleMagnify, float maxIdlePenalty, float currentIdlePenaltyMultiplier)
	{
		reticleActive.transform.position = new Vector3 (targetObject.position.x, 0f, targetObject.position.z);
		reticleActive.transform.LookAt(new Vector3 (pointTowardsPos.x, 0f, pointTowardsPos.z));
		for (int i = 0; i < reticlePart.Length; i++)
		{
			// Each part eases 5% per call toward a forward offset of 3 + distance × reticleZoom ×
			// i; with distance 20 and zoom 0.1, the parts settle at 3, 5 and 7.
			reticlePart[i].transform.localPosition = Vector3.Slerp(reticlePart[i].transform.localPosition, 
				new Vector3 (0f, 1f, 3f  + (Vector3.Magnitude(pointTowardsPos - targetObject.position) * reticleZoom * i)), 0.05f);
			// The subtracted vector is clamped to length 1, so no axis drops below about 0.42, and
			// part 0 always aims for full scale.
			reticlePart[i].transform.localScale = Vector3.Slerp(reticlePart[i].transform.localScale, 
				Vector3.one - Vector3.ClampMagnitude(Vector3.one * Vector3.Magnitude(pointTowardsPos - targetObject.position) * 
					reticleMagnify * i, 1f), 0.05f);
			// Idle-penalty progress from 1 to maxIdlePenalty, plus i/3: with max 3 and current 2,
			// the parts get 0.5, 0.83 and 1.
			reticleMat[i].SetFloat("_Detection", Mathf.Clamp01(((currentIdlePenaltyMultiplier - 1f) / (maxIdlePenalty - 1f))+(i/3f)));
		}
	}
    
	public void killReticle()
    {
        if (reticleActive)
            Destroy(reticleActive);
        reticleActive = null;
    }

    void FixedUpdate () {
        
        explodedAlready = false;
        plumedAlready = false;
        loadedFragments = 0;
		timer += Time.deltaTime;

		// If the countdown overshoots below zero, the next step snaps it to exactly 0, which
		// deflectionFX requires.
		if (deflectTimer > 0.0f)
		{
			deflectTimer -= Time.deltaTime;
		}
		else if (deflectTimer < 0.0f)
		{
			deflectTimer = 0.0f;
		}
    }


}
