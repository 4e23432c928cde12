/*
 * Any trigger entry asks the Astar object's Grid to rebuild its area 0.25 seconds later.
 */
using UnityEngine;

public class ForceGridUpdate : MonoBehaviour {
	
	Grid grid;
	void Start () 
	{	
		grid = GameObject.Find( "Astar" ).GetComponent< Grid >();
	}
	
	void OnTriggerEnter( Collider other )
	{
		Invoke( "Recreate", 0.25f );
	}
	
	public void Recreate()
	{
		grid.RecreateArea();
	}
}
