/*
 * Unity component that holds four scene object references and does nothing at runtime, since Start
 * and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialAnim : MonoBehaviour {
	public GameObject tap1;
	public GameObject tap2;
	public GameObject tap3;
	public GameObject slide2;
	void Start () {
	}
	
	void Update () {
		
	}
}
