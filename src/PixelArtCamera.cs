using UnityEngine;

/**
* Этот скрипт переводит экранные пиксели в мировые единицы (пиксели графики) для камеры,
* на которой он находится: один мировой пиксель занимает pixelSize пикселей экрана.
*/
public class PixelArtCamera : MonoBehaviour
{
	public float pixelSize = 1f;


	/// <summary>
	/// Возвращает половину размера экрана в пикселях экрана.
	/// </summary>
	public Vector2 getCameraPixelSize()
	{
		return new Vector2(Screen.width / 2f, Screen.height / 2f);
	}


	/// <summary>
	/// Возвращает половину видимой области камеры в мировых единицах.
	/// </summary>
	public Vector2 getCameraSize()
	{
		return getCameraPixelSize() / pixelSize;
	}


	/// <summary>
	/// Переводит точку экрана в мировую: позиция камеры плюс смещение точки от центра экрана.
	/// </summary>
	public Vector3 ScreenToWorldPoint(Vector3 screenPoint)
	{
		Vector2 offset = ((Vector2) screenPoint - getCameraPixelSize()) / pixelSize;
		return transform.position + (Vector3) offset;
	}
}
