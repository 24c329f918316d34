using UnityEngine;

/**
* Этот скрипт регулирует положение камеры в зависимости от смещения курсора относительно Алисы.
*/
public class GameCamera : MonoBehaviour
{
	public Transform player;
	public Texture2D cursorTexture;
	public float cameraElasticFactor = 0.25f;
	
	protected Camera cam;
	protected PixelArtCamera pixelArtCamera;
	protected Vector2 cameraSize;
	protected Vector2 cameraPixelSize;
	protected Rect cursorRect;

	
	private void Start()
	{
		cam = GetComponent<Camera>();
		pixelArtCamera = GetComponent<PixelArtCamera>();
		cameraSize = pixelArtCamera.getCameraSize();
		cameraPixelSize = pixelArtCamera.getCameraPixelSize();

		// Инициализация размера текстуры курсора.
		cursorRect = new Rect(0, 0, cursorTexture.width * pixelArtCamera.pixelSize,
			cursorTexture.height * pixelArtCamera.pixelSize);

		// Отключение системного курсора, который будет заменен кастомизированной текстурой.
		Cursor.visible = false;
	}


	private void Update()
	{
		// Высчитывание фактического смещения курсора от центра камеры.
		Vector2 pureCursorPos = (Vector2) Input.mousePosition - cameraPixelSize;

		// Нормализация позиции курсора к формату внутренней системы координат.
		Vector2 normalizedCursorPos = new Vector2(
			pureCursorPos.x / cameraPixelSize.x * cameraSize.x,
			pureCursorPos.y / cameraPixelSize.y * cameraSize.y
		);
		
		// Отслеживание текущей позиции Алисы
		Vector2 aliceCurrentPos = player.transform.position;
		
		// Высчитывание смещения камеры
		Vector2 cameraOffset = normalizedCursorPos * cameraElasticFactor;
		
		// Получение итоговой позиции камеры и её сохранение
		Vector3 resultCameraPos = aliceCurrentPos + cameraOffset;
		// The camera's own depth is kept; copying the player's z would place the camera in the
		// sprites' plane.
		resultCameraPos.z = cam.transform.position.z;
		cam.transform.position = resultCameraPos;
	}


	void OnGUI()
	{
		// Расчёт текущей позиции кастомизированной текстуры курсора.
		cursorRect.x = Input.mousePosition.x - cursorRect.width / 2;
		// GUI space has y pointing down, while the mouse has y pointing up, hence the flip; the
		// halves centre the texture on the hotspot.
		cursorRect.y = cam.pixelHeight - Input.mousePosition.y - cursorRect.height / 2;


		// Отрисовка кастомизированной текстуры курсора
		GUI.DrawTexture(cursorRect, cursorTexture);
	}
}
