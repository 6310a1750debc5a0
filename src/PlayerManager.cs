using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player controller for steering, bouncing, pickups, enemy stomps and death, and the timed shield
/// protection.
/// </summary>
public class PlayerManager : MonoBehaviour {

	public static PlayerManager instance; // instance of this class
	public float worldScreenHeight; // screen space height
	public float worldScreenWidth; // screen space width

	Animator anim;
	Rigidbody2D rigid;

	// player state
	bool player_active = true;

	public GameManager game; // game object
	public LevelManager level; // level object
	public GameObject head; // player head object
	public GameObject shield; // shield object
	public ParticleSystem floor_smoke; // ParticleSystem is the type of the object

	float collider_w, collider_h; // collider

	// player safe
	bool player_safe, shield_active, horse_active;
	float player_safe_timer; // remaining seconds that player will be safe after hit shield or enemy
	// move player
	float x_shift; // remaining x add or remove to player position
	// mouse or hand control
	bool is_hand_moving; // mouse or hand clicked for start of hand movement
	float hand_start_point;
	float hand_current_point;
	bool device_control; // if playing with device accelerometer or screen touch

	// voice
	public float clock, clock_voice; // timer clock, time at the last voice played
	float voice_gap = 10; // gap between played voices

	public float distance_alive, distance_alive_start;
	bool play_voice;

	int jump_counter;

	// Use this for initialization
	void Start () {
		instance = this;

		anim = GetComponent<Animator>();
		rigid = GetComponent<Rigidbody2D>();

		worldScreenHeight = Camera.main.orthographicSize * 2.0f;
        // Width comes from height and aspect. With orthographicSize 5 on a 1080x1920 screen,
        // height is 10 and width is 10/1920*1080 = 5.625.
        worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        clock = 0; clock_voice = 0;

		// With no GameManager assigned, the managers are created here and play starts at once.
		if(game == null){
			game = new GameManager();
			level = new LevelManager();

			game.started = true; // game started
			player_active = true;
			anim.Play("Character_Jump",-1,0); // play jump
		}
		InitControlMode();

		// collider
		collider_h = GetComponent<BoxCollider2D>().bounds.size.y;
		collider_w = GetComponent<BoxCollider2D>().bounds.size.x;

        StartCoroutine(RunTimer());
	}

	public void InitControlMode(){
		// A missing key also reads as 0, so accelerometer steering is the default.
		if(PlayerPrefs.GetInt("control")==0){
			device_control = true;
		}else{
			device_control = false;
		}
	}

	// Update is called once per frame
	void Update () {
		// first touch, start the game
		if (Input.GetMouseButtonDown(0) && !game.started && rigid.velocity.y <= 3 && !game.game_help_showing){ // first touch on screen 
			game.GameStart();
			Jump();
			StartMousePosition();

			MissionsManager.instance.ShowMissionProgress();
		}else if(Input.GetKeyDown(KeyCode.Mouse0) && game.started){ // hand touch
			StartMousePosition();
		}else if(Input.GetKeyUp(KeyCode.Mouse0)){ // hand touch released
			is_hand_moving = false;
		}

		if(is_hand_moving){
			hand_current_point = Input.mousePosition.x;
		}

		// shift left and right (computer)
		if(Input.GetKey("right") && x_shift < 0.1f){
			// Held arrow keys build x_shift by 0.005 per frame up to about ±0.1. It is kept after
			// release and only cleared in Recover.
			x_shift += 0.005f;
		}
		if(Input.GetKey("left") && x_shift > -0.1f){
			x_shift -= 0.005f;
		}

		// shift
		float shift;
		// device accelerometer, else use screen touch and movement
		if(device_control) {
			// Keyboard shift only counts in accelerometer mode. Acceleration.x 0.3 gives 0.1 units
			// per frame.
			shift = Input.acceleration.x / 3 + x_shift; // accelerometer 2.4 to 3 is a good number depending on how sensitive you want it to be
		}else{
			// The offset from the press point applies every frame. A 300 px drag moves 0.05 units
			// per frame.
			shift = (hand_current_point - hand_start_point) / 6000; // hand or mouse movement
		}

		if (game.started && player_active) {
			Vector2 pos = transform.position;
			pos.x += shift;

			// rotate player head
			float tilt_angle_max = 30f; // tilt angle max degree
			// A shift of 0.1 gives 25°, and the clamp is reached at 0.12.
			float tilt_angle = shift * 250; // calculate tilt angle
			if(tilt_angle > tilt_angle_max){
				tilt_angle = tilt_angle_max;
			}else if(tilt_angle < -tilt_angle_max){
				tilt_angle = -tilt_angle_max;
			}
			// rotate player head
			head.transform.GetChild(0).transform.rotation = Quaternion.Euler(0,0,tilt_angle);

			// The test uses the position before this frame's shift, with a 0.2 margin so the
			// player leaves the screen fully before wrapping to the other edge.
			if(transform.position.x > worldScreenWidth / 2.0f + 0.2f){
				pos.x = -worldScreenWidth / 2.0f;
			}
			if(transform.position.x < -worldScreenWidth / 2.0f - 0.2f){
				pos.x = worldScreenWidth / 2.0f;
			}

			transform.position = pos;
		}
		
		// if player y is bigger than max, update score (total y increased)
		if(transform.position.y > game.max_y_reached){
			game.max_y_reached = transform.position.y;

			// distance alive
			distance_alive = game.max_y_reached - distance_alive_start;

			// mission, update distance
			if(MissionsManager.instance != null){
				// Mission slot 4 holds whole units climbed above basic_y_position.
				MissionsManager.instance.targets_reached[4] = Mathf.FloorToInt(game.max_y_reached - MissionsManager.instance.basic_y_position);

				// voice
				AudioManager.instance.PlayVoice("progress", play_voice);
			}

		}

		// check if player is below from camera view, then player die
		if(transform.position.y < Camera.main.transform.position.y - worldScreenHeight / 2.0f - 0.5f){
			// Dies 0.5 below the bottom edge of the view.
			Die();
		}

		// touch question land and is above it, activate question
		if(game.question_floor_reached && transform.position.y > level.question_land_p.transform.position.y + 0.6f){
			// Entering the question clears any shield protection.
			game.question_active = true;
			level.question_land_p.tag = "Land"; // make it land again
			player_safe_timer = 0; shield_active = false; shield.SetActive(false);
		}
	}

	void StartMousePosition(){
		// Repeated presses keep the first anchor until release.
		if(!is_hand_moving){ // check if hand movement is not already started
			is_hand_moving = true;
			hand_start_point = Input.mousePosition.x;
		}
		hand_current_point = Input.mousePosition.x;
	}

	/// <summary>
	/// Reschedules itself, so one chain ticks every 0.25 s. A voice may play once 10 s have passed
	/// since clock_voice.
	/// </summary>
	IEnumerator RunTimer(){
		yield return new WaitForSeconds(0.25f);

		clock += 0.25f;

		// detect voice play
		if(clock > clock_voice + voice_gap){
			play_voice = true;
		}else{
			play_voice = false;
		}

		// check if player is protected
		if(player_safe_timer > 0){
			player_safe_timer -= 0.25f;

			if(player_safe_timer < 3 && shield_active){ // blink shield 
				// The timer starts at 12 and drops by exact 0.25 steps, so the shield alternates
				// each tick in the last 3 s: 2.75 normal, 2.5 faint.
				if(player_safe_timer % 0.5f == 0){ // every 0.5 secs, make the shield faint
					shield.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 50);
				}else{ // in between, make it normal
					shield.GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 200);
				}
			}
			
			// Expiry clears only the shield. player_safe stays set until a normal jump clears it.
			if(player_safe_timer <= 0 && shield_active){
				player_safe_timer = 0;
				shield_active = false;
				shield.SetActive(false);
			}
		}

        StartCoroutine(RunTimer());
    }

	void Jump(bool high_jump=false){ 
		// Landing resets the counter first, so a bounce is always allowed.
		if(jump_counter < 2){ // allow up to a double jump
			anim.Play("Character_Jump",-1,0); // always play jump when jump
			if(!high_jump){ // normal jump
				// Velocity is replaced, not added, so a jump ignores any fall speed.
				rigid.velocity = new Vector2(0, 8);
				// This if governs only the next statement: player_safe is cleared only with no
				// shield or horse.
				if (!shield_active && !horse_active) // no protection on a regular jump

				player_safe = false;

				// play jump sound
				AudioManager.instance.PlaySound("jump");
			}else{ // high jump from spring
				rigid.velocity = new Vector2(0, 19);
				// play spring sound
				AudioManager.instance.PlaySound("spring");
			}
			jump_counter++;
		}
	}

	public void Die(){
		if(player_active){
			player_active = false;
			
			rigid.velocity = new Vector2(0, 0); // stop the player

			transform.rotation = Quaternion.Euler(0,0,Random.Range(-60,-300));

			// Distance after a recovery is measured from here.
			distance_alive_start = game.max_y_reached;

			// play lose sound
			AudioManager.instance.PlaySound("lose");

			// voice
			AudioManager.instance.PlayVoice("lose", play_voice);

			game.GameOver();
		}
	}

	public void Recover(){
		jump_counter = 0;
		x_shift = 0; // reset steering shift remaining from before death
		player_active = true;
		// reset position and rotation
		transform.position = new Vector2(0,Camera.main.transform.position.y - worldScreenHeight / 2.0f + 0.6f);
		transform.rotation = Quaternion.Euler(0,0,0);
		head.transform.GetChild(0).transform.rotation = Quaternion.Euler(0,0,0);

		anim.Play("Character_Idle",-1,0);
	}

	void ProtectPlayer(){
		player_safe = true;
		player_safe_timer = 12; // 12 seconds protection
	}

	bool HitBottom(Collider2D col){
		// True when the player's feet, plus 0.35 of tolerance, are above the object's centre. With
		// collider_h 1 at y 5: 4.5 + 0.35 = 4.85.
		if(transform.position.y - collider_h / 2.0f + 0.35f > col.gameObject.transform.position.y){
			return true;
		}else{
			return false;
		}
	}

	bool HitTop(Collider2D col){
		// True when the player's top is below the object's centre.
		if(transform.position.y + collider_h / 2.0f < col.gameObject.transform.position.y){
			return true;
		}else{
			return false;
		}
	}

	void OnTriggerEnter2D(Collider2D col){
		if(player_active){
			// floor and land
			if(col.gameObject.tag == "Floor" || col.gameObject.tag == "Land" || col.gameObject.tag == "Land_Question"){
				// Only while falling, so rising through a platform does not bounce.
				if(rigid.velocity.y <= 0 && game.started && HitBottom(col)){
					jump_counter = 0;
					Jump(false);

					// floor smoke
					floor_smoke.transform.position = new Vector2(transform.position.x,transform.position.y - collider_h / 2.0f);
					floor_smoke.Play();

					// if touch floor, play floor jump animation
					if(col.gameObject.tag == "Floor"){
						col.GetComponent<Animator>().Play("Platform_Jump",-1,0);
						// notify the floor of the collision
						col.gameObject.transform.parent.GetComponent<Floor>().DetectColision();
					}
				}
			}
			// spring
			if(col.gameObject.tag == "Spring" && rigid.velocity.y < 0){ // player going down
				if(HitBottom(col)){
					// Jump raises the counter to 2, so no extra jump is allowed until landing.
					jump_counter = 1;
					// Thorns and enemies are ignored during spring flight until a normal jump.
					player_safe = true;
					Jump(true);

					// floor smoke
					floor_smoke.transform.position = new Vector2(transform.position.x,transform.position.y - collider_h / 2.0f);
					floor_smoke.Play();

					// mission
					MissionsManager.instance.targets_reached[7]++;
				}
			// thorn
			}else if(col.gameObject.tag == "Thorn" && !player_safe){
				if(HitTop(col)){
					Die();
				}
			// coin
			}else if(col.gameObject.tag == "Coin"){
				// The retag counts the coin once. ObjectsKiller still removes OldCoin.
				col.gameObject.tag = "OldCoin";

				// play coin sound
				AudioManager.instance.PlaySound("coin");
				
				game.UpdateScore(game.score_coin);
				
				// play coin animation
				col.gameObject.GetComponent<Animator>().Play("Coin",-1,0);

				// mission
				MissionsManager.instance.targets_reached[0]++;
			// treasure
			}else if(col.gameObject.tag == "Treasure"){
				// send sound to audiomanager
				AudioManager.instance.PlaySound("treasure");

				game.UpdateScore(game.score_treasure);

				game.treasure_particles.transform.position = col.gameObject.transform.position;
				game.treasure_particles.Play();

				Destroy(col.gameObject);

				// mission
				MissionsManager.instance.targets_reached[3]++;
			// shield
			}else if(col.gameObject.tag == "Shield"){
				// send sound to audiomanager
				AudioManager.instance.PlaySound("pop");

				shield_active = true;
				shield.SetActive(true);
				shield.GetComponent<SpriteRenderer>().color = new Color32(255,255,255,200);
				ProtectPlayer();

				Destroy(col.gameObject); // destroy pickup
			// live
			}else if(col.gameObject.tag == "Live"){
				// sound
				AudioManager.instance.PlaySound("magic");

				game.UpdateLives(1);

				Destroy(col.gameObject); // destroy pickup
			// land question floor
			}else if(col.gameObject.tag == "Land_Question"){
				// Land_Question also bounced in the floor check above.
				game.question_floor_reached = true;
			}

			// answer
			if(col.gameObject.tag == "Answer" && !game.question_answered && col.gameObject.transform.position.y < Camera.main.transform.position.y + worldScreenHeight / 2.0f){
				col.gameObject.SetActive(false);

				if(col.gameObject.name == "right"){
					game.AnswerQuestion(true,col.gameObject.transform.position);

					// mission
					MissionsManager.instance.targets_reached[5]++;
					// voice
					AudioManager.instance.PlayVoice("good", play_voice);
				}else{
					game.AnswerQuestion(false,col.gameObject.transform.position);
				}
			// enemy
			}else if(col.gameObject.tag == "Enemy" && col.gameObject.name != "dead"){
				// A stomp needs the player's centre above the enemy's centre.
				if(transform.position.y > col.gameObject.transform.position.y){
					jump_counter = 0;
					Jump(false);

					anim.Play("Character_Hit",-1,0);

					col.GetComponent<Enemy>().KillEnemy();

					// mission
					MissionsManager.instance.targets_reached[1]++;

					game.UpdateScore(game.score_enemy);
				}else{
					if(!player_safe){
						Die();
					}
				}
			}
		}
	}
}
