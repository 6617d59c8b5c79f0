/*
 * A component with a click counter and an empty mouse-down handler.
 */
using UnityEngine;

public class LogoUnlock : MonoBehaviour {
	
	int Clicks;
	
	void OnMouseDown (){
	}
}
