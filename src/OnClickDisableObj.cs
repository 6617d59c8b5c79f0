/*
 * Deactivates its own GameObject when it receives an OnClick message.
 */
using UnityEngine;

public class OnClickDisableObj : MonoBehaviour {



	void OnClick(){

		gameObject.SetActive(false);


	}
}
