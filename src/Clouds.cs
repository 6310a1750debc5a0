/*
 * Drifts a cloud rightward by a random 0.005 to 0.009 units per frame, wrapping it from one unit
 * past the right edge to one unit past the left. A cloud two units below the view jumps to between
 * one screen height and one screen height plus six units above the camera centre.
 */
using UnityEngine;

public class Clouds : MonoBehaviour {
  float worldScreenHeight, worldScreenWidth, speed;

	// Use this for initialization
	void Start () {
    worldScreenHeight = Camera.main.orthographicSize * 2f;
    worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

    speed = Random.Range(0.005f, 0.009f);
  }
	
	// Update is called once per frame
	void Update () {
    float newPosX = transform.position.x + speed;
    if(newPosX > worldScreenWidth / 2 + 1) {
      newPosX = -worldScreenWidth / 2 - 1;
    }

    transform.position = new Vector2(newPosX, transform.position.y);

    if(transform.position.y < Camera.main.transform.position.y - worldScreenHeight / 2 - 2) {
      transform.position = new Vector2(transform.position.x, Camera.main.transform.position.y + worldScreenHeight + Random.Range(0f, 6f));
      
    }
	}
}
