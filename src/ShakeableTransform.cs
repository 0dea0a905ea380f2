/*
 * Shakes the camera by a stress between 0 and 1 that InduceStress raises and that eases back to 0
 * over time. While the stress is above 0, LateUpdate offsets the position CameraMovement set this
 * step by smooth noise that grows with the stress, so at 0 the camera stands exactly there.
 */
using UnityEngine;

public class ShakeableTransform : MonoBehaviour
{
	public Vector3 maximumTranslationShake = Vector3.one * 2f;
	public float frequency = 25f;
	public float recoverySpeed = 1.5f;

	private float stress;
	private float seed;

	void Start()
	{
		seed = Random.value * 100f;
	}

	public void InduceStress(float stressAmount)
	{
		stress = Mathf.Clamp01(stress + stressAmount);
	}

	void LateUpdate()
	{
		if (stress > 0f)
		{
			float t = Time.time * frequency;
			transform.position += new Vector3(
				maximumTranslationShake.x * (Mathf.PerlinNoise(seed, t) * 2 - 1),
				maximumTranslationShake.y * (Mathf.PerlinNoise(seed + 1, t) * 2 - 1),
				maximumTranslationShake.z * (Mathf.PerlinNoise(seed + 2, t) * 2 - 1)) * stress;
			stress = Mathf.Clamp01(stress - recoverySpeed * Time.deltaTime);
		}
	}
}
