using UnityEngine;

/**
* Этот скрипт запоминает исходные параметры твёрдого тела своего объекта, чтобы их можно было
* вернуть телу после захвата гравитационной пушкой или хроносферы.
*/
public class RigidbodyOriginalParams : MonoBehaviour
{
	public class Params
	{
		public float mass, gravityScale, linearDrag, angularDrag;
	}

	protected Params originalParams;


	protected void Start()
	{
		Rigidbody2D rigidBody = GetComponent<Rigidbody2D>();
		originalParams = new Params();
		originalParams.mass = rigidBody.mass;
		originalParams.gravityScale = rigidBody.gravityScale;
		originalParams.linearDrag = rigidBody.drag;
		originalParams.angularDrag = rigidBody.angularDrag;
	}


	public Params GetOriginalParams()
	{
		return originalParams;
	}
}
