using UnityEngine;
using System.Collections.Generic;

/**
* "Алиса" является игровым объектом, представляющим из себя главного героя компьютерной игры.
* Алиса оснащена гравитационной пушкой.
*/
public class Alice : MonoBehaviour
{
	//====================================================================
	//
	// Свойства
	//

	/// <summary>
	/// Индекс триггера в анимации, запускающий воспроизведение звука шага.
	/// </summary>
	public int footstepSoundAnimTriggerID = 1;

	
	/// <summary>
	/// Индекс триггера в анимации, запускающий воспроизведение звука прыжка.
	/// </summary>
	public int jumpSoundAnimTriggerID = 2;


	/// <summary>
	/// Индекс триггера в анимации, запускающий воспроизведение звука приземления.
	/// </summary>
	public int landSoundAnimTriggerID = 3;


	/// <summary>
	/// Коллекция норм звука шага Алисы.
	/// </summary>
	public List<AudioClip> footstepsSounds;

	
	/// <summary>
	/// Коллекция норм звука прыжка Алисы.
	/// </summary>
	public List<AudioClip> jumpSounds;


	/// <summary>
	/// Коллекция норм звука приземления Алисы.
	/// </summary>
	public List<AudioClip> landSounds;

	
	/// <summary>
	/// Уровень громкости всех проигрываемых Алисой звуков.
	/// </summary>
	[Range(0f, 1f)]
	public float soundsVolume = 1;


	/// <summary>
	/// Сила, с которой Алиса способна двигаться вперёд относительно
	/// своей внутренней системы координат, например, на ходу.
	/// </summary>
	public float forwardMoveForce = 100f;


	/// <summary>
	/// Сила, с которой Алиса способна двигаться назад относительно
	/// своей внутренней системы координат, например, спиной вперед.
	/// </summary>
	public float backwardMoveForce = 50f;


	/// <summary>
	/// Начальный импульс, сообщаемый телу Алисы в момент ее прыжка.
	/// </summary>
	public float jumpForce = 1000f;


	/// <summary>
	/// Импульс, который может добавить Алиса к изначально сообщенному
	/// телу, пока держит кнопку для прыжка нажатой.
	/// </summary>
	public float jumpAccelerationForce;


	/// <summary>
	/// Время, в течение которого Алиса может удерживать кнопку прыжка нажатой
	/// и сообщать телу дополнительный импульс вверх.
	/// </summary>
	public float jumpAccelerationTime = 0.2f;


	/// <summary>
	/// Контроль Алисы за движением своего тела в воздухе относительно
	/// внутренней системы координат.
	/// </summary>
	public float airControlForce = 100f;


	/// <summary>
	/// Предельная горизонтальная скорость движения, до достижения которой
	/// Алиса имеет возможность передвигаться вперёд.
	/// </summary>
	public float maxForwardVelocity = 200f;


	/// <summary>
	/// Предельная горизонтальная скорость отрицательного движения, до достижения которой
	/// Алиса имеет возможность передвигаться назад.
	/// </summary>
	public float maxBackwardVelocity = 100f;


	/// <summary>
	/// Коэффициент зависимости скорости анимации движения
	/// от линейной скорости Алисы.
	/// </summary>
	public float runWalkAnimFPSFactor = 0.01f;


	/// <summary>
	/// Минимальная скорость горизонтального движения, необходимая для
	/// инкрементирования кадра анимации движения.
	/// </summary>
	public float runAnimMinHorizontalVelocity = 20f;


	/// <summary>
	/// Основной коллайдер, отвечает за коллизии Алисы.
	/// </summary>
	protected CapsuleCollider2D mainCollider;


	/// <summary>
	/// Collider, который отвечает за определение, находится ли Алиса на поверхности.
	/// </summary>
	protected CircleCollider2D groundCheckCollider;


	/// <summary>
	/// Слой проверки, в котором находится поверхность, по которой может двигаться Алиса.
	/// </summary>
	public LayerMask groundLayerMask;


	/// <summary>
	/// Твердое тело Алисы, которое вместе со всеми его коллайдерами представляет
	/// собой физический объект, участвующий в компьютерном моделировании столкновений.
	/// </summary>
	protected Rigidbody2D rigidBody;


	/// <summary>
	/// Ссылка на компонент камеры, которая выводит вид Алисы на экран.
	/// </summary>
	protected PixelArtCamera pixelArtCamera;


	/// <summary>
	/// Ссылка на компонент гравитационной пушки Алисы.
	/// </summary>
	protected GravityGun gravityGun;


	/// <summary>
	/// Ссылка на компонент, воспроизводящий комплексные звуки в окружении.
	/// </summary>
	protected MultipleAudioSources multipleAudioSources;


	/// <summary>
	/// Ссылка на компонент анимационного спрайта Алисы.
	/// </summary>
	protected tk2dSprite sprite;


	/// <summary>
	/// Ссылка на компонент аниматора спрайта Алисы.
	/// </summary>
	protected tk2dSpriteAnimator animator;


	/// <summary>
	/// Ссылка на клип анимации бездействия.
	/// </summary>
	protected tk2dSpriteAnimationClip idleClip;


	/// <summary>
	/// Ссылка на клип анимации бега.
	/// </summary>
	protected tk2dSpriteAnimationClip runClip;


	/// <summary>
	/// Ссылка на клип анимации ходьбы спиной вперёд.
	/// </summary>
	protected tk2dSpriteAnimationClip backpedalClip;


	/// <summary>
	/// Ссылка на клип анимации прыжка.
	/// </summary>
	protected tk2dSpriteAnimationClip jumpClip;


	/// <summary>
	/// Ссылка на клип анимации полёта.
	/// </summary>
	protected tk2dSpriteAnimationClip flyClip;


	/// <summary>
	/// Ссылка на клип анимации приземления.
	/// </summary>
	protected tk2dSpriteAnimationClip landClip;


	/// <summary>
	/// Ссылка на клип анимации зависания.
	/// </summary>
	protected tk2dSpriteAnimationClip hangClip;


	/// <summary>
	/// Стоит ли Алиса на поверхности, и может ли она двигаться самостоятельно.
	/// </summary>
	protected bool isGrounded;


	/// <summary>
	/// Оставшееся время, в течение которого прыжок может получать дополнительный импульс.
	/// </summary>
	protected float jumpAccelCurTime;


	/// <summary>
	/// Масштаб объекта; знак компоненты x определяет, в какую сторону смотрит Алиса.
	/// </summary>
	protected Vector3 scale;


	/// <summary>
	/// Только что ли Алиса совершила прыжок.
	/// </summary>
	protected bool hasJumped;


	/// <summary>
	/// Прыжок всё ещё продолжается: воспроизводится анимация прыжка.
	/// </summary>
	protected bool isJumpInProgress;


	/// <summary>
	/// Летит ли Алиса в невесомости или на растоянии от поверхности.
	/// </summary>
	protected bool isFlying;


	/// <summary>
	/// Только что ли Алиса приземлилась на поверхности
	/// (до тех пор, пока продолжается анимация приземления).
	/// </summary>
	protected bool isLanding;


	/// <summary>
	/// Время ожидания анимации бездействия.
	/// </summary>
	protected float idleAnimWaitTime;


	//====================================================================
	//
	// Методы экземпляра
	//


	/// <summary>
	/// Метод Start вызывается перед первым кадром обновления только один раз.
	/// </summary>
	protected void Start()
	{
		// Инициализация ссылок на коллайдеры
		mainCollider = GetComponent<CapsuleCollider2D>();
		// Ground detection relies on this being the only CircleCollider2D on the object; the
		// capsule handles collisions, the circle only touches the ground layer.
		groundCheckCollider = GetComponent<CircleCollider2D>();

		// Инициализация ссылки на твёрдое тело
		rigidBody = GetComponent<Rigidbody2D>();

		// Инициализация ссылки на контролер камеры
		pixelArtCamera = Camera.main.GetComponent<PixelArtCamera>();

		// Инициализация ссылки на компонент гравитационной пушки
		gravityGun = GetComponentInChildren<GravityGun>();

		// Инициализация ссылки на компонент воспроизведения звуков
		multipleAudioSources = GetComponent<MultipleAudioSources>();

		// Инициализация ссылок на компонент анимационного спрайта
		sprite = GetComponent<tk2dSprite>();
		// Clips are looked up by name once; renaming a clip in the animation library makes the
		// lookup fail for that clip.
		animator = GetComponent<tk2dSpriteAnimator>();
		// Both this handler and the hands' handler are subscribed to the same animator, so one
		// frame event can both play a sound and move the hands.
		animator.AnimationEventTriggered += OnAnimationFrameTrigger;
		idleClip   = animator.GetClipByName("Idle");
		runClip    = animator.GetClipByName("Run");
		backpedalClip = animator.GetClipByName("Backpedal");
		jumpClip   = animator.GetClipByName("Jump");
		flyClip    = animator.GetClipByName("Fly");
		landClip   = animator.GetClipByName("Land");
		hangClip   = animator.GetClipByName("Hang");

		// Начальная инициализация системы координат
		scale = new Vector3(1f, 1f, 1f);
	}

	
	/// <summary>
	/// Метод Update вызывается один раз в кадр.
	/// </summary>
	protected void Update()
	{
		// Проверка, находится ли Алиса на твёрдой поверхности.
		isGrounded = groundCheckCollider.IsTouchingLayers(groundLayerMask);

		// Проверка, не в действии ли гравитационная пушка.
		if (! gravityGun.IsPullFixateActive()) {

			// Поворот Алисы в сторону курсора.
			Vector2 mousePos = pixelArtCamera.ScreenToWorldPoint(Input.mousePosition);
			// Facing flips only through the sign of scale.x; the movement code reads that sign to
			// pick forward or backward force and speed limit.
			scale.x = mousePos.x > transform.position.x ? 1f : -1f;
			transform.localScale = scale;
		}
		
		// Обновление анимации
		UpdateAnimation();
	}

	
	/// <summary>
	/// Метод FixedUpdate можно вызвать несколько раз за кадр, если расчётов много.
	/// </summary>
	protected void FixedUpdate()
	{
		// Проверка, не в действии ли гравитационная пушка.
		if (gravityGun.IsPullFixateActive()) {
			// While the gun holds a pull, no walking or jumping input is applied and the jump
			// timer is not counted down.
			return;
		}

		// Обработка хода Алисы вперёд / назад.
		float moveSpeed = Input.GetAxis("Horizontal");
		// Epsilon filters axis smoothing residue so a released key adds no force.
		if (Mathf.Abs(moveSpeed) > Mathf.Epsilon) {
			Vector2 moveForce;
				
			// Движение вперёд (по абсолютной координатной оси).
			if (moveSpeed > 0) {
				moveForce = Vector2.right;
				
				// На твёрдой поверхности.
				if (isGrounded) {
					
					// «Внутреннее» смотрение вперед (относительно внутренной системы координат).
					if (scale.x > 0f && Mathf.Abs(rigidBody.velocity.x) < maxForwardVelocity) {
						// On the ground, no force is applied once the speed limit is reached,
						// because moveForce stays a unit vector only when neither branch matches.
						// It still gets applied at magnitude 1.
						moveForce *= forwardMoveForce;
					
					// «Внутреннее» смотрение назад (относительно внутренной системы координат).
					} else if (scale.x < 0f && Mathf.Abs(rigidBody.velocity.x) < maxBackwardVelocity) {
						moveForce *= backwardMoveForce;
					}

				// В воздухе.
				} else {
					// In the air there is no speed limit, only the weaker air control force.
					moveForce *= airControlForce;
				}
			
			// Движение назад (по абсолютной координатной оси).
			} else {
				moveForce = Vector2.left;
				
				// На твёрдой поверхности.
				if (isGrounded) {

					// «Внутреннее» смотрение вперёд (относительно внутренней системы координат).
					if (scale.x < 0f && Mathf.Abs(rigidBody.velocity.x) < maxForwardVelocity) {
						moveForce *= forwardMoveForce;
					
					// «Внутреннее» смотрение назад (относительно внутренней системы координат).
					} else if (scale.x > 0f && Mathf.Abs(rigidBody.velocity.x) < maxBackwardVelocity) {
						moveForce *= backwardMoveForce;
					}

				// В воздухе.
				} else {
					moveForce *= airControlForce;
				}
			}

			// Приложение силы в нужном направлении (горизонтально).
			rigidBody.AddForce(moveForce);
		}

		// Обработка прыжка вверх.
		if (Input.GetButton("Jump")) {
			
			// Начальный прыжок.
			if (isGrounded && jumpAccelCurTime == 0f) {
				
				// Приложение силы вверх (по абсолютной координатной оси).
				rigidBody.AddForce(jumpForce * Vector2.up);

				// Начало отсчета времени прыжка
				jumpAccelCurTime = jumpAccelerationTime;

				// Отметить, что был сделан предварительный шаг для анимации прыжка.
				hasJumped = true;
			
			// Дополнительное ускорения прыжка.
			} else if (jumpAccelCurTime > 0f) {
		
				// Сообщение дополнительной силы вверх (по абсолютной координатной оси).
				rigidBody.AddForce(jumpAccelerationForce * Vector2.up);
			}
		}

		// Обновление оставшегося времени ускорения прыжка.
		jumpAccelCurTime -= Time.fixedDeltaTime;
		
		// Фиксация окончания времени ускорения прыжка.
		if (jumpAccelCurTime < 0f) {
			// Clamping to zero means a new jump needs the timer to reach exactly 0, so holding
			// Jump after landing starts a new jump only once the boost window has ended.
			jumpAccelCurTime = 0f;
		}
	}

	
	/// <summary>
	/// Внутренний метод, управляющий обновлением анимации спрайта Алисы.
	/// </summary>
	protected void UpdateAnimation()
	{
		// Проверка, находится ли Алиса на твёрдой поверхности.
		if (isGrounded) {
			// Contacts beyond 20 are ignored; the buffer is allocated on every frame spent on the
			// ground.
			ContactPoint2D[] contacts = new ContactPoint2D[20];
			int contactCount = groundCheckCollider.GetContacts(contacts);
			
			// Проверка, движется ли Алиса по поверхности (для бега или хотя бы ходьбы).
			float maxHVelocity = 0;
			{
				float contactRelativeHVelocity;
				for (int i = 0; i < contactCount; ++i) {
					contactRelativeHVelocity = contacts[i].relativeVelocity.x;
					if (Mathf.Abs(contactRelativeHVelocity) > Mathf.Abs(maxHVelocity)) {
						// The sign is flipped because relativeVelocity is the ground's velocity
						// relative to the hero; only the largest contact by magnitude is kept.
						maxHVelocity = -contactRelativeHVelocity;
					}
				}
			}
			float maxHVelocityAbs = Mathf.Abs(maxHVelocity);

			// Below runAnimMinHorizontalVelocity the hero counts as standing, so small sliding
			// does not start the run animation.
			if (maxHVelocityAbs > runAnimMinHorizontalVelocity) {

				// Принятие решения, что воспроизводить: нормальную анимацию бега
				// или же анимацию движения спиной вперёд.
				if ((maxHVelocity > 0f && scale.x > 0f) || (maxHVelocity < 0f && scale.x < 0f)) {
					
					// Воспроизвести нормальную анимацию бега
					if (!animator.IsPlaying(runClip)) {
						animator.Play(runClip);
					}

				} else {

					// Воспроизвести анимацию движения спиной вперёд
					if (!animator.IsPlaying(backpedalClip)) {
						animator.Play(backpedalClip);
					}
				}

				// Установка скорости воспроизведения анимации в зависимости от
				// скорости передвижения Алисы по горизонтали.
				if (animator.IsPlaying(runClip)) {
					// Playback rate grows linearly with speed; for example, at 200 units/s, a 12
					// fps clip and factor 0.01 it plays at 24 fps.
					animator.ClipFps = maxHVelocityAbs * runClip.fps * runWalkAnimFPSFactor;
				
				// Установка скорости воспроизведения анимации в зависимости от
				// скорости передвижения Алисы по горизонтали.
				} else if (animator.IsPlaying(backpedalClip)) {
					animator.ClipFps = maxHVelocityAbs * backpedalClip.fps * runWalkAnimFPSFactor;
				}

			} else if (! isLanding) {

				// Воспроизведение анимации бездействия, если Алиса
				// не движется в горизонтальной плоскости,
				// и не только что приземлилась на поверхность.
				animator.Play(idleClip);
			}
		
		// Алиса находится в воздухе.
		} else if (! gravityGun.IsPullFixateActive()) {
			
			// Если Алиса оторвалась от поверхности во время бега или зависания,
			// воспроизводится анимация полёта.
			if (animator.IsPlaying(runClip) || animator.IsPlaying(backpedalClip) || animator.IsPlaying(hangClip)) {
				// Leaving the ground while running or hanging, without a jump, goes straight to
				// the fly clip, with no jump clip.
				animator.Play(flyClip);
				isFlying = true;
			}
		}

		// Это нужно, чтобы анимация прыжка не мигала на первом кадре,
		// чем и является флаг hasJumped.
		if (hasJumped) {
			// The jump clip starts one frame after the force is added, in Update, so the grounded
			// branch above cannot replace it that frame.
			animator.Play(jumpClip);
			hasJumped = isLanding = false;
			isJumpInProgress = true;

		// Анимация прыжка закончилась — переход к анимации полёта.
		} else if (isJumpInProgress && ! animator.IsPlaying(jumpClip)) {
			animator.Play(flyClip);
			isJumpInProgress = false;
			isFlying = true;
		
		// Начать играть анимацию приземления, если Алиса находится на твёрдой поверхности.
		} else if (isGrounded && (isJumpInProgress || isFlying)) {
			// Landing is detected only from the jump or fly states; a fall that never set isFlying
			// plays no landing clip.
			animator.Play(landClip);
			isJumpInProgress = isFlying = false;
			isLanding = true;

		} else if (isLanding && ! animator.IsPlaying(landClip)) {
			animator.Play(idleClip);
			isLanding = false;
		}

		// Отрисовка анимации зависания.
		if (gravityGun.IsPullFixateActive() && ! animator.IsPlaying(hangClip)) {
			// The hang clip overrides whatever the branches above chose this frame.
			animator.Play(hangClip);
		}
	}
	

	/// <summary>
	/// Метод OnDestroy вызывается, когда игровой объект-носитель уничтожается.
	/// </summary>
	protected void OnDestroy()
	{
	}


	/// <summary>
	/// Обработка вызываемых в анимации событий.
	/// </summary>
	/// <param name="animator">Ссылка на компонент, воспроизводящий анимацию спрайта.</param>
	/// <param name="clip">Ссылка на объект клипа анимации.</param>
	/// <param name="frame">Кадр, содержащий триггер вызова события.</param>
	public void OnAnimationFrameTrigger(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
	{
		// Получение идентификатора события для данного кадра.
		int eventId = clip.frames[frame].eventInt;

		// Воспроизведение звука шага.
		if (eventId == footstepSoundAnimTriggerID) {
			// The list must not be empty: Random.Range with an int upper bound excludes that
			// bound, so an empty list throws.
			multipleAudioSources.Play(footstepsSounds[Random.Range(0, footstepsSounds.Count)], soundsVolume, false);
		
		// Воспроизведение звука прыжка.
		} else if (eventId == jumpSoundAnimTriggerID) {
			multipleAudioSources.Play(jumpSounds[Random.Range(0, jumpSounds.Count)], soundsVolume, false);
		
		// Воспроизведение звука приземления.
		} else if (eventId == landSoundAnimTriggerID) {
			multipleAudioSources.Play(landSounds[Random.Range(0, landSounds.Count)], soundsVolume, false);
		}
	}
}
