/*
 * Generates a vertical course of platforms that climbs upward from the bottom of the screen, and
 * decorates each platform with enemies, coins, springs and pickups. From time to time it also
 * places a question platform. Start measures the camera view, sets the tuning values, builds a
 * first batch through CreateFloors and scatters clouds. CreateFloors walks last_floor_y upward,
 * picks each platform's size, position and type, and then calls the per-floor spawn helpers in
 * turn. The helpers share counters such as total_floors_count_id, new_floor_y and last_floor_y, so
 * the order of calls within one floor matters, and once CreateQuestions places a question
 * platform, question_active halts the build loop.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{

	/// <summary>
	/// Set in Start to the started instance, so other scripts reach the generator through this
	/// static field.
	/// </summary>
	public static LevelManager instance;

	public int level_id;

	/// <summary>
	/// Upper bound on the enemy spawn chance that CreateFloors computes for each floor.
	/// </summary>
	private float max_enemy_percentage = 0.05f;
	private float enemy_percentage;

	private float floor_min_size_default;
	private float floor_max_size_default;
	private float floor_min_size;
	private float floor_max_size;
	private float floor_min_size_limit;
	private float floor_size_change_per_unit;

	private float floor_y_spacing_default;
	private float floor_y_spacing;
	private float floor_y_spacing_limit;
	private float floor_y_spacing_change;
	private float floor_y_random_range;

	private float min_x_limit;
	private float max_x_limit;
	private float new_floor_y;
	private float new_floor_x;

	public float worldScreenHeight;
	public float worldScreenWidth;

	public int total_floors_count;
	public int total_floors_count_id;

	/// <summary>
	/// The build loop runs i from 0 through this value inclusive, so one call creates up to 41
	/// floors.
	/// </summary>
	private float floors_to_build = 40;

	public float last_floor_y;
	public float last_floor_x;
	private string last_floor_type = "";

	/// <summary>
	/// Absolute floor count after which a question platform may appear; CreateQuestions raises it
	/// by 20 each time it places one, giving 25, then 45, then 65.
	/// </summary>
	public int question_delay_floors = 25;
	private int last_question_floor_id;

	public bool question_active;
	public float question_land_y;

	public float last_cloud_y;
	public float clouds_spacing;
	/// <summary>
	/// Limits extra-life pickups to one per stretch between question platforms; it is cleared when
	/// a life spawns and set again by CreateQuestions.
	/// </summary>
	private bool no_lives_yet = true;

	public Sprite[] floor_shapes;

	public GameObject floor;
	public GameObject land;
	public GameObject coin;
	public GameObject cloud;
	public GameObject energy;
	public GameObject sky;
	public GameObject background_land;
	public GameObject background;
	public GameObject enemy;
	public GameObject spring;
	public GameObject shield;
	public GameObject live;
	public GameObject question_land_p;

	/// <summary>
	/// When true, the next floor reuses the previous floor's height and sits on the right half,
	/// pairing it with a left-side floor.
	/// </summary>
	private bool repeated_floor;


	// Use this for initialization
	void Start()
	{
			
		instance = this;

		worldScreenHeight = Camera.main.orthographicSize * 2;
		// Converts the orthographic height to a width using the screen's pixel ratio, e.g.
		// orthographic size 5 gives height 10, and a 1080 by 1920 portrait screen gives 10 / 1920
		// * 1080 = 5.625.
		worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        last_question_floor_id = question_delay_floors;

		level_id = 1;
		//level parameters
		floor_min_size_default = 0.7f;
		floor_max_size_default = 1.0f;
		floor_min_size_limit = 0.3f;
		floor_size_change_per_unit = 0.004f;
		floor_y_spacing_default = 1.0f;
		floor_y_spacing_limit = 1.4f;
		floor_y_spacing_change = 0.01f;
		floor_y_random_range = 0.6f;
		// Floors are placed only within the central 85 percent of the screen width.
		min_x_limit = -worldScreenWidth * 0.85f / 2;
		max_x_limit = worldScreenWidth * 0.85f / 2;
		// Building starts just above the bottom edge of the view.
		last_floor_y = -worldScreenHeight / 2 + 0.25f;
            //correct the land and the end space height
            land.transform.position = new Vector2(0, -worldScreenHeight/2+0.18f);

		clouds_spacing = 1.0f;

		sky.SetActive(true);

		CreateFloors();

		//create clouds
		for (int i = 0; i <= 25; i++)
		{
			GameObject new_cloud = Instantiate(cloud, background.transform);
			float randHeight = -worldScreenHeight / 4 + i * clouds_spacing;
			new_cloud.transform.position = new Vector2(Random.Range(-worldScreenWidth, worldScreenWidth), randHeight);
			float randScale = Random.Range(0.3f, 0.8f);
			new_cloud.transform.localScale = new Vector2(randScale, randScale);
			last_cloud_y = randHeight;
		}

	}

	/// <summary>
	/// Builds floors until the batch size is reached or a question platform is placed; the loop
	/// checks question_active before each pass, so a call made while it is true creates nothing.
	/// </summary>
	public void CreateFloors()
	{
		for (int i = 0; i <= floors_to_build && question_active == false; i++)
		{
			GameObject newFloor = Instantiate(floor, floor.transform.parent);
			total_floors_count++;
			total_floors_count_id++;
			newFloor.name = total_floors_count.ToString();

			//limit floor size
			floor_min_size = floor_min_size_default - floor_size_change_per_unit * last_floor_y;
			if (floor_min_size < floor_min_size_limit)
			{
				floor_min_size = floor_min_size_limit;
			}

			//change floor size
			newFloor.transform.GetChild(0).transform.localScale = new Vector2(newFloor.transform.GetChild(0).transform.localScale.x * Random.Range(floor_min_size, floor_max_size_default), newFloor.transform.GetChild(0).transform.localScale.y);

			//more difficult
			if(total_floors_count_id < 15)
			{
				// Floors built while the counter is below 15 get an extra random widening of one
				// to two times.
				newFloor.transform.GetChild(0).transform.localScale = new Vector2(newFloor.transform.GetChild(0).transform.localScale.x * Random.Range(1f, 2f), newFloor.transform.GetChild(0).transform.localScale.y);
			}




				//change floor position
				if (!repeated_floor)
				{
					//limit floor's height
					float correctedFloorY = last_floor_y;
					// Negative heights are clamped to zero, so spacing near the bottom never falls
					// below the default.
					if (correctedFloorY < 0)
					{
						correctedFloorY = 0;
					}

					//increase the spaces with height per floor
					floor_y_spacing = floor_y_spacing_default + correctedFloorY * floor_y_spacing_change;

					//limit spaces
					if (floor_y_spacing > floor_y_spacing_limit)
					{
						// Spacing grows by 0.01 per unit of height, e.g. 1.2 at height 20, and is
						// held at 1.4 from height 40 upward.
						floor_y_spacing = floor_y_spacing_limit;
					}

					//add spaces between floors
					last_floor_y += floor_y_spacing;

					//add random x position to the floor
					new_floor_x = Random.Range(min_x_limit, max_x_limit);
					// The drawn height adds up to 0.6 of jitter, but the jitter is not carried
					// into last_floor_y, so it never accumulates.
					new_floor_y = last_floor_y + Random.Range(0, floor_y_random_range);
				}
				else
				{
					// For a repeated floor only x changes, while new_floor_y still holds the
					// previous floor's height, and x lands between 0.5 and max_x_limit + 0.5.
					new_floor_x = Random.Range(0, max_x_limit) + 0.5f;
				}
			




			newFloor.transform.position = new Vector2(new_floor_x, new_floor_y);

			//what type of floor
			string type = "n";
			// Integer Random.Range excludes 100, so val runs from 0 to 99. Values 41 to 99 give a
			// normal floor, while lower values try "v", "h" and "b" in turn, each gated by floor
			// count and neighbor conditions, and a failed check falls through to the next one.
			var val = Random.Range(0, 100);
			if (val > 40)
			{
				type = "n";
			}
			else if (val > 30 && total_floors_count_id > 25 && last_floor_type != "b")
			{
				type = "v";
			}
			else if (val > 20 && total_floors_count_id > 25 && repeated_floor == false)
			{
				type = "h";
			}
			else if (val > 0 && total_floors_count_id > 20)
			{
				type = "b";
			}
			else
			{
				type = "n";
			}

			//if repeated floor then don't offset a space
			if (repeated_floor == true && type == "v")
			{
				// Pulls last_floor_y back by one spacing when a repeated floor turns out to be
				// "v".
				last_floor_y -= floor_y_spacing;
			}

			//set floor grass
			newFloor.transform.GetComponent<Floor>().type = type;
			newFloor.transform.GetComponent<Floor>().Initialize();

			//create enemies
			enemy_percentage = 0.04f + total_floors_count_id / 2500.0f;
			// The chance starts at 0.04 and grows by 1/2500 per floor, e.g. 0.044 at floor 10, and
			// is capped at 0.05 from floor 25 on.
			if (enemy_percentage > max_enemy_percentage)
			{
				enemy_percentage = max_enemy_percentage;
			}
			CreateEnemies(newFloor.transform.position.x, newFloor.transform.position.y, newFloor, type);


			//control existing type
			last_floor_type = type;

			last_floor_x = new_floor_x;
			repeated_floor = false;
			// Integer range 0 to 9, so values 3 to 9 mark the next floor as a repeat for about 7
			// in 10 left-side floors that are not "h".
			if (new_floor_x < 0 && Random.Range(0, 10) > 2 && type != "h")
			{
				repeated_floor = true;
			}

            //load prize coins on the last floor
            CreateCollectables();



            //create spring
            CreateSpring(newFloor.transform.position.x,newFloor.transform.position.y,newFloor);

            //create questions
            CreateQuestions();

        }

	}

	/// <summary>
	/// Spawns a single spring centered horizontally, half a unit above the bottom of the current
	/// camera view.
	/// </summary>
	public void CreateRecoveryFloors(float recovery_y)
	{
		
		GameObject newSpring = Instantiate(spring);
		newSpring.transform.position = new Vector2(0, Camera.main.transform.position.y - worldScreenHeight/2 + 0.5f);
	}

	public void ShowPostQuestionSpring()
	{
		// Lays a row of springs 0.8 apart across the screen, with 0.75 margins, just above the
		// question platform, and starts each animation from its first frame.
		for (float i = -worldScreenWidth / 2 + 0.75f; i < worldScreenWidth / 2 - 0.75f; i += 0.8f)
		{
			GameObject newSpring = Instantiate(spring);
			newSpring.transform.position = new Vector2(i, question_land_p.transform.position.y + 0.3f);
			newSpring.GetComponent<Animator>().Play("SpringAppear", -1, 0.0f);
		}
	}

	/// <summary>
	/// One roll drives both decisions: a roll below enemy_percentage after floor 10 spawns an
	/// enemy, and a roll above it, or any "h" or "v" floor, gets coins. A low roll on an ordinary
	/// floor at or before floor 10 therefore gets neither.
	/// </summary>
	void CreateEnemies(float x, float y, GameObject new_floor, string floor_type)
	{
		float enemyRange = Random.Range(0.0f, 1.0f);
		if (enemyRange < enemy_percentage && total_floors_count_id > 10)
		{
			GameObject newEnemy = Instantiate(enemy, new_floor.transform);
			newEnemy.transform.position = new Vector2(x, y + 0.3f);
		}

		if (enemyRange > enemy_percentage || floor_type == "h" || floor_type == "v")
		{
			CreateCoins(x, y, floor_type);
		}
	}

	void CreateCoins(float x, float y, string type)
	{
            float coins_height = 0.58f;

            // Integer range 0 to 9, so coins appear 9 times in 10.
            if (Random.Range(0, 10) <= 8)
            {
                    if (type != "h" && type != "v")
                    {
                        int min = -1;
                        int max = 1;
                        // Six times in ten the row collapses to one centered coin; otherwise three
                        // coins sit at x - 0.4, x and x + 0.4.
                        if (Random.Range(0, 10) <= 5)
                        {
                            min = 0;
                            max = 0;
                        }

                        for (var i = min; i <= max; i++)
                        {
                            GameObject newCoin = Instantiate(coin, coin.transform.parent);
                            newCoin.transform.position = new Vector2(x + i * 0.4f, y + coins_height);
                        }
                    }
                    else if (type == "h")
                    {
                        float min = -worldScreenWidth / 2 + 0.5f;
                        float max = worldScreenWidth / 2 - 0.5f;
                        float space_range = Random.Range(0.5f, 1f);
                        // Coins span the screen with half-unit margins, using one random spacing
                        // of 0.5 to 1 for the whole row.
                        for (var i = min; i < max; i += space_range)
                        {
                            GameObject newCoin = Instantiate(coin, coin.transform.parent);
                            newCoin.transform.position = new Vector2(i, y + coins_height);
                        }
                    }
                    else if (type == "v")
                    {
                        float min = y;
                        float max = y + Random.Range(2f, 3f);
                        // The column starts at the floor and rises 2 to 3 units in 0.5 steps,
                        // which yields 4 to 6 coins.
                        for (var i = min; i < max; i += 0.5f)
                        {
                            GameObject newCoin = Instantiate(coin, coin.transform.parent);
                            newCoin.transform.position = new Vector2(x, i + coins_height);
                        }
                    }
                }
    }

	void CreateSpring(float x,float y, GameObject new_floor)
	{
		//create spring section
		if ((Random.Range(0.0f, 1.0f) < 0.05) && (total_floors_count_id > 3))
		{
			GameObject newSpring = Instantiate(spring, new_floor.transform);
			newSpring.transform.position = new Vector2(x, y + 0.25f);
		}
	}

	void CreateQuestions(){
        
        //create question section
        if ((Random.Range(0.0f, 1.0f) < 0.75) && (last_question_floor_id < total_floors_count))
        {
            GameObject questionLand = Instantiate(land);
            question_land_y = last_floor_y + 1.5f;
            questionLand.transform.position = new Vector2(0, question_land_y);
            questionLand.GetComponent<BoxCollider2D>().isTrigger = true;
			questionLand.tag = "Land_Question";
			// Setting question_active ends the CreateFloors loop after this floor, and
			// question_land_p keeps the platform for ShowPostQuestionSpring.
			question_active = true;
			question_land_p = questionLand;

			// Leaves a 10-unit gap above the question platform before the next floor.
			last_floor_y += 10;

			//increase the delay in creating another question
			question_delay_floors += 20;
			last_question_floor_id = question_delay_floors;

			//new level lives condition
			no_lives_yet = true;
        }
    }

    void CreateCollectables()
    {
        //create prize coins
        if (Random.Range(0, 100) > 90 && total_floors_count_id > 5)
        {
            GameObject newCoin = Instantiate(energy, energy.transform.parent);
            newCoin.transform.position = new Vector2(Random.Range(min_x_limit, max_x_limit), new_floor_y + 0.5f);
        }
        // Shields appear on rolls 97 to 99 (3 in 100) after floor 10.
        if (Random.Range(0, 100) > 96 && total_floors_count_id > 10)
        {
            GameObject newShield = Instantiate(shield, shield.transform.parent);
            newShield.transform.position = new Vector2(Random.Range(min_x_limit, max_x_limit), new_floor_y + 0.5f);
        }
        // A life can appear about one time in ten, only while the player has fewer than 3 lives
        // and none has spawned since the last question platform.
        if (Random.Range(0.0f, 100.0f) > 90 && total_floors_count_id > 10 && GameManager.instance.lives < 3 && no_lives_yet)
        {
			GameObject newLive = Instantiate(live, live.transform.parent);
			newLive.transform.position = new Vector2(Random.Range(min_x_limit, max_x_limit), new_floor_y + 0.5f);
			no_lives_yet = false;
        }
    }

    void Update()
    {

	}



}
