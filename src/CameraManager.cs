/*
 * Moves the camera up after the player's highest point and scrolls the background more slowly, at
 * 0.9 of the camera's height. While a question is active, Update eases the camera to the
 * question's landing area and writes its height back into max_y_reached, so following resumes from
 * there.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
  public GameObject background;

  // Use this for initialization
  void Start () {
		
	}
	
	void FixedUpdate () {
		if(GameManager.instance.max_y_reached > 0) {
			Vector3 to_new_pos = transform.position;
			if(!GameManager.instance.question_active) {
				to_new_pos = new Vector3(0, GameManager.instance.max_y_reached, transform.position.z);
				transform.position = Vector3.Lerp(transform.position, to_new_pos, 0.6f);
			}
		}

    background.transform.position = new Vector2(0, Camera.main.transform.position.y * 0.9f - 2f);
	}

  void Update() {
    if (GameManager.instance.question_active) {
      float currPos = transform.position.y;
      float landPos = LevelManager.instance.question_land_y + GameManager.instance.worldScreenHeight / 2f - 0.2f;

      if (Mathf.Abs(landPos - currPos) > 0.1f) {
        // Each frame closes a thirtieth of the remaining gap: with 3 units left the camera moves
        // 0.1, then about 0.097.
        float newPos = (landPos - currPos) / 30f;
        transform.position = new Vector3(0, transform.position.y + newPos, transform.position.z);

      } else {
        GameManager.instance.max_y_reached = transform.position.y;
      }
    }
  }
}
