/*
 * Drives one platform by its type code: "h" slides between the screen edges, "v" moves up and down
 * within a random range, "b" shows a breakable sprite and shatters when hit, and "t" gets a thorn
 * child. Initialize sets the shape and type-specific setup, and Update then moves the platform
 * each frame. DetectColision keeps a count in MissionsManager slot 6 across consecutive landings.
 */
using UnityEngine;

public class Floor : MonoBehaviour {
    public float worldScreenHeight;
    public float worldScreenWidth;
    public string type;
    int direction;
    float left_limit;
    float right_limit;
    float speed;
    float move_limit;
    float initial_y;

    /// <summary>
    /// Static, so it is shared by every floor.
    /// </summary>
    static int last_floor_hit_id = -1;

    public Sprite floor_breakable;
    public GameObject thorn;
    public GameObject floor_path;
    public ParticleSystem floor_breakable_particles;

    void Start() {
        // Keeps a one-unit margin from each edge: with a world width of 5.625 the floor runs from
        // -1.8125 to 1.8125.
        left_limit = -worldScreenWidth / 2f + 1f;
        right_limit = worldScreenWidth / 2f - 1f;
        speed = Random.Range(0.02f, 0.04f);
    }

    public void Initialize() {
        worldScreenHeight = Camera.main.orthographicSize * 2;
        worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
        transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = LevelManager.instance.floor_shapes[(int) Mathf.Floor(Random.Range(0, 2.9f))];
        move_limit = Random.Range(1.5f, 2.5f);
        // Vertical floors travel from one unit below the start to move_limit plus one above that.
        // Starting at y 10 with move_limit 2, a floor spans 9 to 12.
        initial_y = transform.position.y - 1f;

        if (type == "h") {
            transform.position = new Vector2(left_limit, transform.position.y);
            direction = 1;

            // The int range -10 to 9 is negative half the time, so a horizontal floor starts at
            // either edge with equal odds.
            if (Random.Range(-10, 10) < 0) {
                transform.position = new Vector2(right_limit, transform.position.y);
                direction = -1;
            }
        }
        else if (type == "v") {
            direction = 1;
            // Raises LevelManager.last_floor_y to leave room for this floor's travel.
            LevelManager.instance.last_floor_y += move_limit * 0.8f;
            transform.position = new Vector2(transform.position.x, transform.position.y);
        }
        else if (type == "b") {
            transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = floor_breakable;
        }
        else if (type == "t") {
            GameObject current_thorn = Instantiate(thorn, transform);
            current_thorn.transform.position = new Vector2(transform.position.x, transform.position.y - 0.3f);
        }
    }

    void Update() {
        if (type == "h") {
            float new_x = transform.position.x + direction * speed;

            // The direction flips, but the floor still moves to new_x this frame, so it can pass a
            // limit by one step before turning back.
            if (new_x > right_limit || new_x < left_limit) {
                direction *= -1;
            }

            transform.position = new Vector2(new_x, transform.position.y);
        }
        else if (type == "v") {
            float new_y = transform.position.y + direction * speed;

            if (new_y > initial_y + move_limit + 1f || new_y < initial_y) {
                direction *= -1;
            }

            transform.position = new Vector2(transform.position.x, new_y);
        }
    }

    public void DetectColision() {
        if (type == "b") {
            floor_breakable_particles.transform.position = transform.position;
            floor_breakable_particles.Play();
            // Destroy takes effect at the end of the frame, so the counting below still runs for a
            // broken floor.
            Destroy(gameObject);
            AudioManager.instance.PlaySound("hit");
        }

        // gameObject.name must be an integer. Landing on a different floor resets the count before
        // any increment: landing twice on horizontal floor "5" counts 1 then 2, and moving to
        // floor "6" starts over.
        if (last_floor_hit_id != int.Parse(gameObject.name)) {
            MissionsManager.instance.targets_reached[6] = 0;
        }

        if (type == "h") {
            MissionsManager.instance.targets_reached[6]++;
        }

        last_floor_hit_id = int.Parse(gameObject.name);
    }
}
