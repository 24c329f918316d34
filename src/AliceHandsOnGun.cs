using UnityEngine;
using System;

/**
* Управляет руками Алисы на грави-пушке. Скрипт нужен для точного перенацеливания рук по курсору
* для точной цели и экономии анимационных кадров. Игровой объект с этим компонентом должен быть
* дочерним объектом Алисы. Руки зафиксированы по дефолту с помощью (0, 0, 0) для игрового объекта
* с этим компонентом и с (0, 0) для анимационного клипа Рук.
*/
public class AliceHandsOnGun : MonoBehaviour
{
	//====================================================================
	//
	// Свойства
	//

	/// <summary>
	/// Ссылка на компонент камеры, которая выводит вид Алисы на игровое окно.
	/// </summary>
	protected PixelArtCamera pixelArtCamera;


	/// <summary>
	/// Ссылка на компонент гравитационной пушки Алисы.
	/// </summary>
	protected GravityGun gravityGun;


	/// <summary>
	/// Вектор относительного сдвига (позиции) рук.
	/// </summary>
	protected Vector3 positionVector;


	/// <summary>
	/// Вектор угла поворота рук относительно позиции Алисы.
	/// </summary>
	protected Vector3 rotationVector;


	/// <summary>
	/// Ссылка на компонент аниматора спрайта родительского объекта.
	/// </summary>
	protected tk2dSpriteAnimator animator;


	//====================================================================
	//
	// Методы экземпляра
	//


	/// <summary>
	/// Метод Start вызывается перед первым кадром обновления только один раз.
	/// </summary>
	protected void Start()
	{
		// Инициализация ссылки на контролер камеры.
		pixelArtCamera = Camera.main.GetComponent<PixelArtCamera>();

		// Инициализация ссылки на компонент гравитационной пушки.
		gravityGun = GetComponentInChildren<GravityGun>();
		
		// Начальная инициализация компонентов расположения.
		positionVector = rotationVector = Vector3.zero;

		// Подписка на событие срабатывания триггера в анимации.
		animator = GetComponentInParent<tk2dSpriteAnimator>();
		// The animator belongs to the parent (Alice), so the hands follow offsets written into the
		// body's animation frames.
		animator.AnimationEventTriggered += OnAnimationFrameTrigger;
	}

	
	/// <summary>
	/// Метод Update вызывается один раз в кадр.
	/// </summary>
	protected void Update()
	{
		// Проверка, не в действии ли гравитационная пушка.
		if (! gravityGun.IsPullFixateActive()) {

			// Вычисление вектора расположения курсора внутренней системы координат.
			Vector2 mousePosVect = pixelArtCamera.ScreenToWorldPoint(Input.mousePosition)
				- transform.position;

			// Проверка, что расположение не находится под самой Алисой. Математический смысл:
			// axis для axisLength = 0 найти нельзя.
			if (Mathf.Abs(mousePosVect.x) > 10) {

				// Высчитывание разделяющего поворота между рук
				// относительно системы координат Алисы.
				rotationVector.z = Mathf.Atan2(mousePosVect.y, Mathf.Abs(mousePosVect.x)) * Mathf.Rad2Deg;
				// On the left the angle is taken to the cursor's mirror image, because the
				// parent's negative x scale already mirrors the hands.
				transform.rotation = Quaternion.Euler(rotationVector);
			}
		}
	}


	/// <summary>
	/// Обработка вызываемых в анимации событий.
	/// </summary>
	/// <param name="animator">Ссылка на компонент, воспроизводящий анимацию спрайта.</param>
	/// <param name="clip">Ссылка на объект клипа анимации.</param>
	/// <param name="frame">Кадр, содержащий триггер вызова события.</param>
	public void OnAnimationFrameTrigger(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame) 
	{
		// Получение текста события для данного кадра.
		string eventInfo = clip.frames[frame].eventInfo;

		// Обработка события.
		string[] frameParams = eventInfo.Split(',');
		// Only events of the form "x,y" with integers move the hands; other event texts, such as
		// empty ones, are ignored. A non-integer pair throws from int.Parse.
		if (frameParams.Length == 2) {
			positionVector.x = int.Parse(frameParams[0]);
			positionVector.y = int.Parse(frameParams[1]);
			transform.localPosition = positionVector;
		}
	}


	/// <summary>
	/// Возвращает угол поворота рук.
	/// </summary>
	/// <returns>Угол поворота рук.</returns>
	public float GetHandsAngle()
	{
		return rotationVector.z;
	}


	/// <summary>
	/// Назначает угол поворота рук.
	/// </summary>
	/// <param name="angle">Угол поворота рук.</param>
	public void SetHandsAngle(float angle)
	{
		rotationVector.z = angle;
		// Local rotation is set here, while Update sets world rotation; the two match only while
		// the parent has no rotation.
		transform.localRotation = Quaternion.Euler(rotationVector);
	}
}
