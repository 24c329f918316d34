using UnityEngine;

/**
* Этот скрипт синхронизирует положение игрового объекта CursorLight с положением курсора в мире
* игры изменяя матрицу трансформации.
*/
public class CursorLight : MonoBehaviour
{
	protected PixelArtCamera pixelArtCamera;
	
	private void Start()
	{
		// Инициализация ссылки на контролер камеры.
		pixelArtCamera = Camera.main.GetComponent<PixelArtCamera>();
	}


	private void Update()
	{
		// Перенос объекта в мировую позицию курсора с сохранением его глубины.
		Vector3 cursorWorldPos = pixelArtCamera.ScreenToWorldPoint(Input.mousePosition);
		// Depth is kept so the light stays in its own plane instead of taking the z of the camera
		// conversion.
		cursorWorldPos.z = transform.position.z;
		transform.position = cursorWorldPos;
	}
}
