/*
 * Holds the scene for menu code and forwards plane sprite spawning to it. BackScene is the scene
 * that MenuCamera returns to.
 */
using UnityEngine;
public class Menu
{
	public static string BackScene = "";
	
	public static GameObject BackgroundMusic;
	
	public Scene _Scene;
	
	public Menu (Scene _Scene)
	{
		this._Scene = _Scene;
	}
	
	public GameObject SpawnPlaneSprite (PlaneType type)
	{
		return _Scene.SpawnPlaneSprite (type);
	}
}
