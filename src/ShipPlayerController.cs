/*
 * Moves the object every frame along its local right axis at a steady speed, and the arrow keys
 * turn it around z. When it leaves m_moveArea's bounds, it wraps to the opposite edge.
 */
using UnityEngine;

public class ShipPlayerController : MonoBehaviour {

	public Collider2D m_moveArea ;

	public float m_speed = 1.0f ;

	public float m_rotationSpeed = 1.0f ;

	// Update is called once per frame
	void Update () {
		if( Input.GetKey( KeyCode.LeftArrow ) )
		{
			gameObject.transform.Rotate( new Vector3( 0.0f , 0.0f , m_rotationSpeed * Time.deltaTime ) ) ;
		}
		
		if( Input.GetKey( KeyCode.RightArrow ) )
		{
			gameObject.transform.Rotate( new Vector3( 0.0f , 0.0f , - m_rotationSpeed * Time.deltaTime ) ) ;
		}
		
		// The rotation applied to Vector3.right gives the facing direction; at speed 1 and 60 fps
		// it advances about 1/60 unit per frame.
		Vector3 currentMoveDirection = gameObject.transform.rotation * Vector3.right ;
		
		gameObject.transform.position = gameObject.transform.position + currentMoveDirection * m_speed * Time.deltaTime ;
		
		// Each axis wraps on its own, so leaving past the top-right corner lands at the
		// bottom-left.
		if( ! m_moveArea.bounds.Contains( transform.position ) )
		{
			Vector3 posV = transform.position ;
			
			if( transform.position.x > m_moveArea.bounds.max.x )
			{
				posV.x = m_moveArea.bounds.min.x ;
			}
			else if( transform.position.x < m_moveArea.bounds.min.x )
			{
				posV.x = m_moveArea.bounds.max.x ;
			}
			
			if( transform.position.y > m_moveArea.bounds.max.y )
			{
				posV.y = m_moveArea.bounds.min.y ;
			}
			else if( transform.position.y < m_moveArea.bounds.min.y )
			{
				posV.y = m_moveArea.bounds.max.y ;
			}
			
			transform.position = posV ;
		}
	}
}
