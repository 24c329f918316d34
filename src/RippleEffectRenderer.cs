using UnityEngine;
using System.Collections.Generic;

/**
* Этот скрипт показывает волны выстрела гравитационной пушки: каждая волна — копия заготовки,
* которая растёт и гаснет за время жизни, а затем уничтожается.
*/
public class RippleEffectRenderer : MonoBehaviour
{
	public GameObject wavePrefab;
	public float waveLifetime = 0.5f;
	public float waveGrowth = 3f;

	protected List<GameObject> waves = new List<GameObject>();
	protected List<float> waveAges = new List<float>();


	public void MakeWave(Vector3 position, float angle)
	{
		waves.Add(Instantiate(wavePrefab, position, Quaternion.Euler(0, 0, angle)));
		waveAges.Add(0f);
	}


	private void Update()
	{
		for (int i = waves.Count - 1; i >= 0; --i) {
			waveAges[i] += Time.deltaTime;
			float age = waveAges[i] / waveLifetime;

			// Волна прожила своё время — уничтожение.
			if (age >= 1f) {
				Destroy(waves[i]);
				waves.RemoveAt(i);
				waveAges.RemoveAt(i);
				continue;
			}

			// Рост и затухание волны.
			float scale = 1f + age * waveGrowth;
			waves[i].transform.localScale = new Vector3(scale, scale, 1f);
			waves[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1f - age);
		}
	}
}
