/*
 * Kills any enemy that touches the shield's trigger unless it is named "dead", then counts the
 * kill and adds enemy score.
 */
using UnityEngine;

public class Shield : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter2D(Collider2D col){
		if(col.gameObject.tag == "Enemy" && col.gameObject.name != "dead"){
			col.GetComponent<Enemy>().KillEnemy();
			MissionsManager.instance.targets_reached[1]++;
			GameManager.instance.UpdateScore(GameManager.instance.score_enemy);
		}
	}
}
