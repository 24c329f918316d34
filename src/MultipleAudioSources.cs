using UnityEngine;

/**
* Этот скрипт воспроизводит несколько звуков одновременно на источниках звука своего объекта,
* добавляя новый источник, когда все имеющиеся заняты.
*/
public class MultipleAudioSources : MonoBehaviour
{
	public void Play(AudioClip clip, float volume, bool loop = false)
	{
		// Поиск свободного источника звука.
		AudioSource freeSource = null;
		foreach (AudioSource source in GetComponents<AudioSource>()) {
			if (! source.isPlaying) {
				freeSource = source;
				break;
			}
		}
		if (freeSource == null) {
			freeSource = gameObject.AddComponent<AudioSource>();
		}

		freeSource.clip = clip;
		freeSource.volume = volume;
		freeSource.loop = loop;
		freeSource.Play();
	}


	public void Stop(AudioClip clip)
	{
		// Остановка всех источников, воспроизводящих этот звук.
		foreach (AudioSource source in GetComponents<AudioSource>()) {
			if (source.clip == clip && source.isPlaying) {
				source.Stop();
			}
		}
	}
}
