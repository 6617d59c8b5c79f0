/*
 * Drives the player's plane: the one this client flies and, when Photon is connected, the copy
 * that mirrors the other client's plane. Awake builds the plane as a child object, adds Photon
 * sync components and subscribes OnEvent, which OnDestroy removes again. Each frame the local copy
 * reads keyboard, touch or mouse input, turns the plane and sets its velocity in Move. The remote
 * copy only rotates and follows positions that OnEvent stores in nextPosition and FixedUpdate
 * applies. Death runs through OnDie and PlayerDied, which either report to the level or update the
 * room's win counts and broadcast a respawn.
 */
using System;
using UnityEngine;
using TMPro;

public class Player : PlaneController {	

	private CameraUI ui;
	private AudioClip PlaneHitSound;
	private AudioClip ItemPickupSound;
	public Sprite CrosshairSprite;
	public Sprite ArrowSprite;

	/// <summary>
	/// Name label above the remote player's plane; it stays null for the local plane and offline.
	/// </summary>
	private GameObject playerLabel;
	private Rigidbody2D myRigidbody;
	/// <summary>
	/// Countdown value that Counter shows and decrements.
	/// </summary>
	private int counter = 3;
	/// <summary>
	/// Network position still waiting for FixedUpdate; Vector2.zero means nothing is pending.
	/// </summary>
	private Vector2 nextPosition = Vector2.zero;
	protected override void Awake(){
		IsPlayer = true;
		if(photonView != null && PhotonNetwork.connected){
			// Instantiation data index 0 names the plane prefab. The plane is placed one unit up
			// when isMine equals isMasterClient and one unit down otherwise, so the master
			// client's plane is above the other client's on both machines.
			GameObject plane = (GameObject)Instantiate(Resources.Load("Planes/" + photonView.instantiationData[0]), transform.position + Vector3.up * (photonView.isMine == PhotonNetwork.isMasterClient ? 1.0f : -1.0f), new Quaternion(0,0,0,0), transform);
			// Indexes 2 to 5 carry plane property values; index 1 is read as health in Start.
			plane.GetComponent<PlaneProperties>().SetProperties((int)photonView.instantiationData[2], (int)photonView.instantiationData[3], (int)photonView.instantiationData[4], (int)photonView.instantiationData[5]);

			MyPhotonTransformView photonTransformView = plane.AddComponent<MyPhotonTransformView>();
			// Position is not streamed here; it arrives through the Position and Respawn events.
			// Rotation and scale are synced.
			photonTransformView.m_PositionModel.SynchronizeEnabled=false;
			photonTransformView.m_PositionModel.InterpolateOption = PhotonTransformViewPositionModel.InterpolateOptions.Lerp;
			photonTransformView.m_PositionModel.InterpolateLerpSpeed = 5;
			photonTransformView.m_PositionModel.ExtrapolateOption = PhotonTransformViewPositionModel.ExtrapolateOptions.EstimateSpeedAndTurn;
			photonTransformView.m_PositionModel.DrawErrorGizmo = true;
			photonTransformView.m_RotationModel.SynchronizeEnabled = true;
			photonTransformView.m_RotationModel.InterpolateOption = PhotonTransformViewRotationModel.InterpolateOptions.Lerp;
			photonTransformView.m_RotationModel.InterpolateLerpSpeed = 5;
			photonTransformView.m_ScaleModel.SynchronizeEnabled=true;
			photonTransformView.m_PhotonView = this.photonView;
			// The transform view takes the first observed slot, and the rigidbody view is appended
			// after it without angular velocity.
			this.photonView.ObservedComponents[0] = photonTransformView;

			MyPhotonRigidbody2DView photonRigidbody2D = plane.AddComponent<MyPhotonRigidbody2DView>();
			photonRigidbody2D.m_SynchronizeAngularVelocity = false;
			this.photonView.ObservedComponents.Add(photonRigidbody2D);

			// Removed in OnDestroy, since the static event would otherwise keep calling this
			// destroyed instance.
			PhotonNetwork.OnEventCall += OnEvent;

			if(!photonView.isMine){
				playerLabel = (GameObject)Instantiate(Resources.Load("PlayerName"), transform);
				playerLabel.transform.localScale  = Vector3.one;
				playerLabel.GetComponent<TextMeshPro>().SetText(photonView.owner.NickName);
			}

			myRigidbody = plane.GetComponent<Rigidbody2D>();
		}else{
			// Offline, the plane type comes from the saved user, and the plane spawns at this
			// object's position with no offset.
			GameObject plane = (GameObject)Instantiate(Resources.Load("Planes/" + UserManager.Instance.User.PlaneType.ToString()), transform.position, new Quaternion(0,0,0,0), transform);
			myRigidbody = plane.GetComponent<Rigidbody2D>();
		}

		if(Scene.level != null)
			Scene.level.AddTarget(this);
		base.Awake ();
	}

	/// <summary>
	/// Every Player instance receives every event. Shoot, HealthChange, Position and Respawn apply
	/// only to the remote copy. ItemPickedUp applies only where the view id in the data matches this
	/// view. SpawnPickup spawns once a client, through its own player.
	/// </summary>
	private void OnEvent(byte eventcode,object content,int senderid){
		switch(eventcode){
			case (byte)NetworkManager.EventType.Shoot:
				if((!photonView.isMine) && PhotonNetwork.connected)
					Shoot ();
				break;
			case (byte)NetworkManager.EventType.HealthChange:
				if((!photonView.isMine) && PhotonNetwork.connected)
					CurrentHealth = (double)content;
				break;
			// BeginGame and WaveStarted are not filtered by ownership, so they run for every
			// Player instance on the client.
			case (byte)NetworkManager.EventType.BeginGame:
				Scene.Resume ();
				break;
			case (byte)NetworkManager.EventType.WaveStarted:
				Scene.level.NotifyWaveStarted();
				break;
			case (byte)NetworkManager.EventType.Position:
				if((!photonView.isMine) && PhotonNetwork.connected)
					nextPosition = (Vector2)content;
				break;
			case (byte)NetworkManager.EventType.Respawn:
				if((!photonView.isMine) && PhotonNetwork.connected) {
					OnRespawn ();
					nextPosition = (Vector2)content;
				}
				break;
			case (byte)NetworkManager.EventType.ItemPickedUp:
				// Data layout: index 0 is the view id of the picking player, 1 the item type, 2 an
				// int passed to Item.Instantiate.
				object[] data = (object[])content;
				if((int)data[0] == photonView.viewID){
					Item item = Item.Instantiate ((Item.Types)data[1], (int)data[2], Items, this);
					// Items flagged ActivateManual are not started here.
					if(!item.ActivateManual)
						item.Start (this);
				}
				break;
			case (byte)NetworkManager.EventType.SpawnPickup:
				// Data layout: index 0 is the item type, 1 an int, 2 the spawn position.
				object[] PickupData = (object[])content;
				Vector2 Position = (Vector2)PickupData[2];

				if(photonView.isMine)
					Scene.level._Scene.SpawnPickupFromNetwork((Item.Types)PickupData[0], (int)PickupData[1], Position.x, Position.y);

				break;

		}
	}

	public override void OnDestroy(){
		PhotonNetwork.OnEventCall -= OnEvent;
		base.OnDestroy ();
	}


	protected override void Start () {
		base.Start ();
		if((!photonView.isMine) && PhotonNetwork.connected)
			Team = Teams.MultiPlayer;
		else
			Team = Teams.Player;
			
		ui = Camera.main.transform.transform.GetComponent<CameraUI> ();

		float health = 0;
		// Networked, index 1 of the instantiation data is a health percentage; offline it comes
		// from the hangar for the current plane type.
		if (photonView != null && PhotonNetwork.connected)
			health = (int)photonView.instantiationData [1];
		else
			health = UserManager.Instance.User.hangar.GetHealth (UserManager.Instance.User.PlaneType);
		
		// Example: Props.Health 200 with health 60 gives 120. Below 25 percent the plane dies at
		// once.
		CurrentHealth = Props.Health * (health / 100f);
		if(CurrentHealth <= 0 || health < 25)
			Death();

		PlaneHitSound = Resources.Load<AudioClip>("Sounds/Plane/Hit");
		ItemPickupSound = Resources.Load<AudioClip>("Sounds/Plane/ItemPickup");
		
		// The arrow sprites, and with controller input the steering arrow, exist only for the
		// plane this client controls.
		if(photonView.isMine || !PhotonNetwork.connected){
			ArrowSprite = Resources.Load<Sprite>("PlaneArrow");
			CrosshairSprite = Resources.Load<Sprite>("PlaneArrow-target");
			if(Scene.Control == Scene.Controls.Controllers){
				PlaneArrow = (GameObject)Instantiate(Resources.Load("PlaneArrowHolder"));
				PlaneArrow.transform.parent = transform;
				PlaneArrow.transform.GetChild(0).localScale = new Vector3(1, 1, 1);


			}
		}

		if(UserManager.Instance.PlayingMultiplayer){
			// In multiplayer the countdown starts three seconds after Start.
			Invoke("Counter", 3);
		}

	}
	/// <summary>
	/// Shows 3, 2 and 1 one second apart (at 3, 4 and 5 seconds), then clears the text at 6. Only
	/// the master client's own player sends BeginGame.
	/// </summary>
	private void Counter(){
		if(counter > 0){
			Scene.level.ui.SetNoticeText("" + counter);
			counter--;
			Invoke("Counter", 1.0f);
		}else{
			Scene.level.ui.SetNoticeText("");
			if(photonView != null && photonView.isMine && PhotonNetwork.connected && PhotonNetwork.isMasterClient)
				NetworkManager.Instance.SendBeginGame();
		}
	}

	protected override void Update () {

		// The remote copy only counts down its shoot timer while unpaused, keeps its label over
		// the plane and rotates. Input, Move and arrow steering run only for the local or offline
		// plane.
		if((!photonView.isMine) && PhotonNetwork.connected){
			if(!Scene.IsPaused() && ShootTimer > 0){
				ShootTimer -= Time.deltaTime;
			}

			if(playerLabel != null)
				playerLabel.transform.position = plane.position + Vector3.up * 0.85f;

			OnRotate();
		}else{
			if (ai_state != AI_STATE.CRASH) {
				if (Scene.Control == Scene.Controls.Touch)
					Touch ();
				else
					Keyboard ();
				// Mouse runs in every control mode; in touch mode it returns while touches exist.
				Mouse ();
			} else
				crash.Do (this);

			Move ();
			if (!Scene.IsPaused () && PlaneArrow != null && ai_state != AI_STATE.CRASH && ai_state != AI_STATE.DEATH)
				LerpToArrow ();
		}
		if (PlaneArrow != null)
			PlaneArrow.transform.position = plane.position;
		base.Update ();
	}

	/// <summary>
	/// Time after which the owner may send its next position.
	/// </summary>
	float nextPositionTime = 0;
	/// <summary>
	/// Arrow sprite renderer, cached on first use in Keyboard.
	/// </summary>
	SpriteRenderer Arrow;
	Rigidbody2D rb2d;
	protected override void FixedUpdate () {

		if(myRigidbody != null && photonView != null){



			// The owner broadcasts its rigidbody position at most once every two seconds.
			if(photonView.isMine && PhotonNetwork.connected && IsPlayer && Time.time > nextPositionTime){
				nextPositionTime = Time.time + 2;
				NetworkManager.Instance.SendPosition(myRigidbody.position);
			}

			if(nextPosition != Vector2.zero){

				// The received position is led by 0.1 s of current velocity: nextPosition (5, 0)
				// with velocity (4, 0) gives (5.4, 0).
				Vector2 targetPosition = nextPosition + myRigidbody.velocity * 0.10f;

				// Cleared before moving, so each received position is applied once. A position of
				// exactly (0, 0) is never applied, since zero means empty.
				nextPosition = Vector2.zero;

				// Corrections of 0.2 units or less are skipped.
				if(Vector2.Distance(myRigidbody.position, targetPosition) > 0.2f)
				myRigidbody.MovePosition(targetPosition);
			}
		}
		base.FixedUpdate ();
	}

	private void Keyboard(){

		Vector2 direction = InputMine.GetDirection();
		// A direction with squared length above 0.1 aims the arrow; only otherwise do the steer
		// keys turn it.
		if (direction.SqrMagnitude () > 0.1) {

			// Direction (1, 0) gives 360 - 90 = 270, and (0, 1) gives 360.
			float angle = 360 - Mathf.Atan2(direction.x, direction.y) * Mathf.Rad2Deg;

			if(PlaneArrow != null)
				PlaneArrow.transform.rotation = Quaternion.Euler (0, 0, angle);
			
		}else{
			if (InputMine.IsSteerUp ())
				SteerUp ();

			if (InputMine.IsSteerDown ())
				SteerDown ();
		}
		if (PlaneArrow != null && Arrow == null)
			Arrow = PlaneArrow.transform.GetChild (0).GetComponent<SpriteRenderer> ();
		// While fire is held, the arrow shows the crosshair and Shoot runs each frame; on release
		// the arrow sprite returns.
		if (InputMine.IsFirePressed ()) {
			if (Arrow != null && Arrow.sprite != CrosshairSprite)
				Arrow.sprite = CrosshairSprite;

			Shoot ();

		} else if (Arrow != null && Arrow.sprite != ArrowSprite) {
			
			Arrow.sprite = ArrowSprite;
		}


		if (InputMine.IsBombPressed ()) {
			Items.Use ();
		}
	}
		
	private void Touch(){
		bool LeftScreenTouched = false;
		bool RightScreenTouched = false;

		// A touch goes to the left handler if it is on the left half and no left touch is taken
		// yet. Otherwise it goes to the right handler if that is free, so a second left-half touch
		// can press the right buttons. Further touches are ignored.
		for(int i = 0; i < InputMine.touchCount; ++i){
			Touch touch = InputMine.GetTouch(i);

			if(touch.position.x < Screen.width / 2 && !LeftScreenTouched){ LeftScreenTouched = true; LeftScreenTouch(touch); }
			else if(!RightScreenTouched){ RightScreenTouched = true; RightScreenTouch(touch); }
		}

		if(!LeftScreenTouched){ 
			ui.DeactivatedJoystick();
		}
	}

	private void Mouse (){
		if (InputMine.GetMouseButton (0) && !Scene.IsPaused ()) {
			// In touch mode the mouse path stops while any touch exists, leaving shooting to
			// RightScreenTouch.
			if (Scene.Control == Scene.Controls.Touch && InputMine.touchCount > 0)
				return;
			Shoot ();

			Vector2 position = new Vector2(plane.transform.position.x, plane.transform.position.y);

			Vector2 touchPosition = ((GetMousePositionInWorld()) - position);

			float angle = 360 - Mathf.Atan2(touchPosition.x, touchPosition.y) * Mathf.Rad2Deg;
				
			// Controllers mode aims the arrow for LerpToArrow to follow. Other modes add 90 to get
			// the plane's z rotation and move Props.GetAgility() of the way there each frame, not
			// scaled by frame time.
			if (Scene.Control == Scene.Controls.Controllers)

				PlaneArrow.transform.rotation = Quaternion.Euler(0, 0, angle);
			else {
				angle = 90 + angle;
				Vector3 euler = plane.rotation.eulerAngles;
				float lerp = Mathf.LerpAngle(euler.z, angle, Props.GetAgility());


				plane.rotation = Quaternion.Euler (euler.x, euler.y, lerp);
			}
		
		}
	}

	/// <summary>
	/// Velocity is Speed along the plane's nose (plane.right), minus a downward FallingSpeed while
	/// stalling near the top or falling.
	/// </summary>
	private void Move(){
		if (rb2d == null)
			rb2d = plane.GetComponent<Rigidbody2D>();
		
		if (Scene.IsPaused ()) {
			rb2d.velocity = Vector2.zero;
			return;
		}
		Vector2 direction = new Vector2 (plane.right.x, plane.right.y);
		direction *= Speed;

		if (ai_state == AI_STATE.IDLE || ai_state == AI_STATE.CRASH) {
			// Climbing while idle within 2.5 units of the top edge adds 1% of the climb rate to
			// FallingSpeed each frame until it reaches that rate, then the plane falls. With
			// direction.y = 5, it grows 0.05 a frame and falls after about 100 frames.
			if (ai_state == AI_STATE.IDLE && plane.position.y > MapManager.Instance.MapHeight / 2 - 2.5f && direction.y > 0) {
				if (FallingSpeed < direction.y)
					FallingSpeed += direction.y / 100;
				else {
					Fall ();
					Camera.main.GetComponent<CameraUI> ().ShowFallingText ();
				}
				direction += Vector2.up * -1 * FallingSpeed;
			} else
				FallingSpeed = 0;
		} else if (ai_state == AI_STATE.FALLING) {
			// While falling, FallingSpeed grows by 1% of direction.y while below twice
			// direction.y, and shrinks by that step otherwise.
			if (FallingSpeed < direction.y * 2)
				FallingSpeed += direction.y / 100;
			else
				FallingSpeed -= direction.y / 100;
			direction += Vector2.up * -1 * FallingSpeed;

			// eulerAngles.z lies between 0 and 360, so this holds once z passes 180 and the nose
			// points downward.
			if (Mathf.Abs (plane.rotation.eulerAngles.z - 90) > 90) {
				Idle ();
				FallingSpeed = 0;
				Camera.main.GetComponent<CameraUI> ().HideFallingText ();
			}
		}

		rb2d.velocity = direction;

	}


	private void LeftScreenTouch(Touch touch){
		Vector2 joystickPosition = (Vector2)ui.GetJoystickPosition ();
		Vector2 touchPosition = GetTouchPositionInWorld (touch);
		// Only touches within 2 world units of the joystick steer; farther left-half touches hide
		// it.
		if (Vector2.Distance(touchPosition, joystickPosition) < 2) {
			ui.ActivatedJoystick();
			Vector2 offset = touchPosition - joystickPosition;

			// Offset (1, 0) gives 0 and (0, 1) gives 90, matching the plane's z rotation with
			// plane.right as its nose. The joystick graphic gets that angle minus 90.
			float angle = 90 - Mathf.Atan2(offset.x, offset.y) * Mathf.Rad2Deg;
			ui.JoystickRotation (angle - 90);

			Vector3 euler = plane.rotation.eulerAngles;
			float agil = Props.GetAgility();
			float lerp = Mathf.LerpAngle(euler.z, angle, agil);

			plane.rotation = Quaternion.Euler (euler.x, euler.y, lerp);

		} else {
			ui.DeactivatedJoystick ();
		}
	}

	private void RightScreenTouch(Touch touch){
		Vector2 shootPosition = (Vector2)ui.GetShootButtonPosition ();
		Vector2 specialPosition = (Vector2)ui.GetSpecailButtonPosition ();
		Vector2 touchPosition = GetTouchPositionInWorld (touch);

		// The two buttons are tested separately, so one touch within 0.6 units of both shoots and
		// uses the item.
		if (Vector2.Distance (touchPosition, shootPosition) < 0.6f) {
			Shoot ();
		}

		if (Vector2.Distance (touchPosition, specialPosition) < 0.6f) {
			
			Items.Use ();
		}
	}
	Vector2 GetTouchPositionInWorld(Touch touch){
		// 50 is the depth from the camera passed to ScreenToWorldPoint; only x and y are kept.
		Vector3 TouchPosition = Camera.main.ScreenToWorldPoint (new Vector3 (touch.position.x, touch.position.y, 50));
		return new Vector2 (TouchPosition.x, TouchPosition.y);
	}
	Vector2 GetMousePositionInWorld(){
		Vector3 TouchPosition = Camera.main.ScreenToWorldPoint (new Vector3 (InputMine.mousePosition.x, InputMine.mousePosition.y, 50));
		return new Vector2 (TouchPosition.x, TouchPosition.y);
	}

	/// <summary>
	/// Turns the arrow at 300 degrees per second: SteerDown toward positive z, SteerUp toward
	/// negative z.
	/// </summary>
	public override void SteerDown() {
		if (!Scene.IsPaused ()) 
			PlaneArrow.transform.Rotate (0, 0, 300 * Time.deltaTime);

	}

	public override void SteerUp() {
		if (!Scene.IsPaused ()) 
			PlaneArrow.transform.Rotate (0, 0, -300 * Time.deltaTime);
	}

	/// <summary>
	/// Adds 90 as Mouse does. The fraction is agility times 60 times frame time, which equals
	/// agility per frame at 60 frames per second and doubles at 30.
	/// </summary>
	private void LerpToArrow(){
		float nextAngle = 90 + PlaneArrow.transform.rotation.eulerAngles.z;
		Vector3 euler = plane.rotation.eulerAngles;
		float agil = Props.GetAgility() * 60 * Time.deltaTime;
		float lerp = Mathf.LerpAngle(euler.z, nextAngle, agil);

		plane.rotation = Quaternion.Euler (euler.x, euler.y, lerp);

	}

	/// <summary>
	/// Returns the plane property level matching a pickup type, and 0 for any other type.
	/// </summary>
	public int GetLevelOfPickupItem(Item.Types Type)
	{
		if(Type == Item.Types.FireFormation)
			return (int)Props.ShootFormation;
		else if(Type == Item.Types.Defense)
			return (int)Props.DefenseLevel;
		else if(Type == Item.Types.Speed)
			return (int)Props.BoostLevel;
		else
			return 0;
	}

	public override void OnItemPickup (PickupItem pickupItem, Item item)
	{
		// In multiplayer only the local plane (Team Player) shows the item message. Offline the
		// level is told as well, and the first bomb pickup shows the bomb tutorial once, saved
		// with the user.
		if(UserManager.Instance.PlayingMultiplayer){
			if(Team == Teams.Player)
				Scene.DisplayMessage(Scene.i18n.t("Item" + item.Type.ToString(), true));
		}else{
			Scene.level.OnItemPickupByPlayer(item.Type);
			Scene.DisplayMessage(Scene.i18n.t("Item" + item.Type.ToString(), true));

			if(item.Type == Item.Types.Bombs && !UserManager.Instance.User.DidBombTutorial)
			{
				TutorialController.ShowBombTutorial();
				UserManager.Instance.User.DidBombTutorial = true;
				UserManager.Instance.SaveUser();
			}
		}
			
		plane.GetComponent<AudioSource> ().clip = ItemPickupSound;
		plane.GetComponent<AudioSource> ().Play ();

		base.OnItemPickup (pickupItem, item);
	}

	public override float Hit (Bullet bullet)
	{	
		// The remote copy only computes the damage from bullet power and its defense; its health
		// comes from HealthChange events.
		if((!photonView.isMine) && PhotonNetwork.connected)
			return Level.GetDamage(bullet.Power, Props.GetDefense());

		float damage = base.Hit (bullet);
		Scene.ShakeCamera (0.2f, 1);
		plane.GetComponent<AudioSource> ().clip = PlaneHitSound;
		plane.GetComponent<AudioSource> ().Play ();

		return damage;
	}

	public override void OnRespawn ()
	{
		if(photonView.isMine || !PhotonNetwork.connected){
			if (PlaneArrow != null) {
				PlaneArrow.transform.GetChild (0).GetComponent<Renderer> ().enabled = true;
				// 270 makes LerpToArrow, adding 90, turn the plane to z = 0, nose along +x.
				PlaneArrow.transform.rotation = Quaternion.Euler (0, 0, 270);
			}
		}
		base.OnRespawn ();
	}

	public override bool OnDie ()
	{

		// Returns false on every path. A plane already in DEATH is not killed again.
		if (ai_state == AI_STATE.DEATH) {
			Debug.LogError ("ondie already death");
			return false;
		}
		// The remote copy never dies here; its owner handles the death and sends Respawn.
		if((photonView != null) && (PhotonNetwork.connected) && (!photonView.isMine))
			return false;
		Debug.LogError ("on die");

		Scene.ShakeCamera (0.5f, 2);
		Death ();

		if (PlaneArrow != null)
			PlaneArrow.transform.GetChild (0).GetComponent<Renderer> ().enabled = false;
		
		// Offline, the first death shows the crash tutorial and defers PlayerDied to its
		// TutorialStreakDone event.
		if ((photonView != null) && !PhotonNetwork.connected && !UserManager.Instance.User.DidCrashTutorial) {
			TutorialController Controller = TutorialController.ShowCrashTutorial();
			Controller.TutorialStreakDone += PlayerDied;
			UserManager.Instance.User.DidCrashTutorial = true;
			UserManager.Instance.SaveUser();
		}
		else{
			PlayerDied(null);
		}

		return false;
	}
	/// <summary>
	/// Offline it detaches from the tutorial and reports the kill to the level. Online the owner
	/// updates the room score and broadcasts Respawn, while a remote copy resets to SpawnPosition.
	/// With no photon view nothing happens.
	/// </summary>
	public void PlayerDied(TutorialController Controller = null){
		Debug.LogError ("player died");
		if((photonView != null) && !PhotonNetwork.connected){
			if(Controller != null)
				Controller.TutorialStreakDone -= PlayerDied;
			Scene.level.OnPlayerKilled (this, false);
			return;
		}else if((photonView != null) && PhotonNetwork.connected){
			if(photonView.isMine && IsPlayer){

				// The master client's deaths count toward gamesBWon, the other client's toward
				// gamesAWon.
				string myKey = "gamesBWon";
				string otherKey = "gamesAWon";
				if(!PhotonNetwork.isMasterClient){
					myKey = "gamesAWon";
					otherKey = "gamesBWon";
				}
				int myScore = (int)PhotonNetwork.room.CustomProperties[myKey];
				myScore++;

				// The count is raised only while the level is neither won nor lost, the new value
				// is at most 3 and the other count is below 3. For example, counts 2 and 1 write
				// 3.
				if((Scene.level != null) && (Scene.level.State != Level.GameState.WON) && (Scene.level.State != Level.GameState.LOST) && myScore <= 3 && (int)PhotonNetwork.room.CustomProperties[otherKey] < 3){
					Room room = PhotonNetwork.room;
					ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
					properties.Add(myKey, myScore);
					room.SetCustomProperties(properties);
				}
				Scene.level.OnRespawn();
				NetworkManager.Instance.SendRespawn(plane.position);
				return;
			}else{
				plane.position = SpawnPosition;
				plane.rotation = Quaternion.identity;
			}
		}
	}
	
}
