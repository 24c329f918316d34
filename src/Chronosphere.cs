using UnityEngine;
using System;
using System.Collections.Generic;

public class Chronosphere : MonoBehaviour
{
	//====================================================================
	//
	// Свойства
	//

	public float massFactor = 100, gravityScale = 0, radius = 100;
	public float linearDrag = 10, angularDrag = 10;

	public LayerMask layerMask;

	protected List<Rigidbody2D> affectedBodies;
	
	
	//====================================================================
	//
	// Методы экземпляра
	//
	
	/// <summary>
	/// Метод Start вызывается перед первым кадром обновления только один раз.
	/// </summary>
	protected void Start()
	{
		affectedBodies = new List<Rigidbody2D>();
	}


	/// <summary>
	/// Метод FixedUpdate можно вызвать несколько раз за кадр, если расчётов много.
	/// </summary>
	protected void FixedUpdate()
	{
		Vector2 pos = transform.position;
		// A zero-distance cast works as an overlap test; the centre-of-mass check below then
		// narrows it to bodies whose centre lies within the radius.
		RaycastHit2D[] hits = Physics2D.CircleCastAll(pos, radius, Vector2.zero, 0, layerMask);
		foreach(var hit in hits)
		{
			var body = hit.rigidbody;
			// Проверка, что тело не пустое и находится внутри сферы
			if (body == null) continue;
			if ((pos - body.worldCenterOfMass).magnitude > radius) continue;

			// Проверка, что его ещё нет в списке обработанных
			if (affectedBodies.Contains(body)) continue;

			// Проверка, что на объекте есть компонент исходных параметров
			if (body.transform.GetComponent<RigidbodyOriginalParams>() == null) continue;

			// Mass is multiplied, not set, so a body must be removed before it is affected again,
			// or the factor stacks; affectedBodies prevents that while it stays inside.
			body.mass *= massFactor;
			body.gravityScale = gravityScale;
			body.drag = linearDrag;
			body.angularDrag = angularDrag;
			affectedBodies.Add(body);
		}

		for (int i = 0; i < affectedBodies.Count; ++i)
		{
			var body = affectedBodies[i];
			// Если тело уничтожено или вышло за радиус, то восстанавливаем его состояние и убираем из списка
			if (!body || (pos - body.worldCenterOfMass).magnitude > radius)
			{
				RestoreAffectedBody(body);
				affectedBodies.Remove(body);
				// Stepping back keeps the loop from skipping the element that moves into slot i
				// after the removal.
				--i;
			}
		}
	}


	/// <summary>
	/// Метод OnDestroy вызывается, когда игровой объект-носитель уничтожается.
	/// </summary>
	protected void OnDestroy()
	{
		// Придётся пройтись по всем и восстановить
		foreach(var body in affectedBodies)
		{
			RestoreAffectedBody(body);
		}
	}
	
	
	protected void RestoreAffectedBody(Rigidbody2D rigidBody)
	{
		if (! rigidBody) {
			return;
		}

		// Bodies are only added when this component exists, so the lookup is expected to succeed
		// here.
		var originalParams = rigidBody.transform.GetComponent<RigidbodyOriginalParams>().GetOriginalParams();

		rigidBody.mass = originalParams.mass;
		rigidBody.gravityScale = originalParams.gravityScale;
		rigidBody.drag = originalParams.linearDrag;
		rigidBody.angularDrag = originalParams.angularDrag;
	}
}
