/*
 * Builds the end-of-level, pause, prize and message overlays from prefabs and attaches them in
 * front of the main camera. A Prize overlay waits for SetPrizes, which sorts prizes into money and
 * other lists. Each non-money prize gets its own overlay, and that overlay's Done event calls
 * SpawnOverlay again for the next prize. Once no other prizes are left, a Win overlay lists the
 * money prizes.
 */
using UnityEngine;

public class OverlayController : MonoBehaviour {
	public enum Types {Win, Lose, Prize, Pause, Repair, Text, Confirm, MultiplayerPause};

	public Types Type;

	public GameObject OverlayObj;
	public Overlay Overlay;

	private bool NoFadeIn = false;

	public void SetType(Types Type){
		this.Type = Type;
		// Prize overlays are spawned later, by SetPrizes.
		if(Type != Types.Prize)
			SpawnOverlay();
	}

	public SimpleJSONOld.JSONArray MoneyPrizes = new SimpleJSONOld.JSONArray();
	public SimpleJSONOld.JSONArray OtherPrizes = new SimpleJSONOld.JSONArray();

	public void SetPrizes(SimpleJSONOld.JSONArray Prizes){
		foreach(SimpleJSONOld.JSONNode p in Prizes){
			if(p["type"].Value == "money")
				MoneyPrizes.Add(p);
			else
				OtherPrizes.Add(p);
		}
		SpawnOverlay();
	}

	public void ForceNoFade(){
		NoFadeIn = true;
	}

	void SpawnOverlay(){
		// Ends the prize chain: with no non-money prizes left, the type becomes Win and the Win
		// overlay is spawned instead.
		if(Type == Types.Prize && OtherPrizes.Count == 0){
			Type = Types.Win;
			SpawnOverlay();
			return;
		}

		// The prefab name comes from the enum name, e.g. Types.Win loads "Overlay-Win". OverlayObj
		// and Overlay point to the newest overlay.
		Transform t = ((GameObject)Instantiate(Resources.Load("Overlay-" + Type))).GetComponent<Transform>();
		t.parent = Camera.main.transform;
		t.localPosition = new Vector3(0,0,8);

		OverlayObj = t.gameObject;
		Overlay = t.GetComponent<Overlay>();

		Scene.i18n.TranslateGameObject(OverlayObj);

		if(Scene.menu != null){
			// With the menu present, overlays are scaled to 1.3, except MultiplayerPause, which
			// keeps unit scale and a lower position.
			if(Type == Types.MultiplayerPause){
				t.localScale = Vector3.one;
				t.localPosition = new Vector3(0f,-2.974274f,8f);
			}else
				t.localScale = new Vector3(1.3f,1.3f,1.3f);
		}

		if(Type == Types.MultiplayerPause){
			t.localScale = Vector3.one;
			t.localPosition = new Vector3(0f,-2.974274f,8f);
		}

		if(Type == Types.Prize){
			PrizeOverlay PO = t.GetComponent<PrizeOverlay>();
			// Enum.Parse throws if the prize "type" string matches no PrizeTypes name.
			PO.PrizeType = (PrizeOverlay.PrizeTypes)System.Enum.Parse (typeof (PrizeOverlay.PrizeTypes), OtherPrizes[0]["type"].Value);
			if(PO.PrizeType == PrizeOverlay.PrizeTypes.plane){
				PO.PlaneType = (PlaneType)System.Enum.Parse(typeof(PlaneType), OtherPrizes[0]["value"].Value);
			}

			PO.Done += SpawnOverlay;

			// Removes the prize just shown, so the next Done call shows the following one.
			OtherPrizes.Remove(0);
		}else if(Type == Types.Win){
			WinLoseOverlay WLO = t.GetComponent<WinLoseOverlay>();
			foreach(SimpleJSONOld.JSONNode p in MoneyPrizes){
				WLO.AddPrize(p["value"].AsInt);
			}
		}

		if(NoFadeIn)
			Overlay.SkipFadeIn();
	}

	public void Pause(){
		// Only direct children of the overlay are checked for FadeIn.
		foreach(Transform transform in Overlay.transform){
			FadeIn fadeIn = transform.GetComponent<FadeIn>();
			if(fadeIn != null){
				fadeIn.manualStart = true;
			}
		}
	}

	public void Resume(){
		foreach(Transform transform in Overlay.transform){
			FadeIn fadeIn = transform.GetComponent<FadeIn>();
			if(fadeIn != null){
				fadeIn.ManualStart(0, true, 1);
			}
		}
	}
}
