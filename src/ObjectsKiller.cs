using UnityEngine;

/// <summary>
/// Removes objects that scroll out of play and recycles clouds upward instead of destroying them.
/// </summary>
public class ObjectsKiller : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter2D(Collider2D col){
		if(col.gameObject.tag == "Floor"){
			// if floor index is 25 less than total floors count, create more floors
			if(int.Parse(col.gameObject.transform.parent.name) > LevelManager.instance.total_floors_count - 25){
				// The parent name must parse as an integer, or int.Parse throws. More floors are
				// created once a floor within 25 of the total count passes.
				LevelManager.instance.CreateFloors();
			}
			// destroy floor and it's parent
			GameObject.Destroy(col.gameObject);
			// Destroy is deferred to the end of the frame, so the parent is still readable after
			// the child is destroyed.
			GameObject.Destroy(col.gameObject.transform.parent.gameObject);
		}else if(col.gameObject.tag == "Coin" || col.gameObject.tag == "OldCoin" || col.gameObject.tag == "Question"){
			// destroy coin, question and their parent
			GameObject.Destroy(col.gameObject);
			GameObject.Destroy(col.gameObject.transform.parent.gameObject);
		}else if(col.gameObject.tag == "Thorn" || col.gameObject.tag == "Enemy" || col.gameObject.tag == "Killer" || col.gameObject.tag == "Treasure" || col.gameObject.tag == "Spring" || col.gameObject.tag == "Shield" || col.gameObject.tag == "Live"){
			// destroy object
			GameObject.Destroy(col.gameObject);
		}else if(col.gameObject.tag == "Cloud"){
			// move cloud above the last one
			LevelManager.instance.last_cloud_y += LevelManager.instance.clouds_spacing;

			// The cloud keeps its x. Each recycled cloud lands one spacing above the previous one.
			col.gameObject.transform.position = new Vector2(col.gameObject.transform.position.x, LevelManager.instance.last_cloud_y);
		}
	}
}
