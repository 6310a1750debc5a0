/*
 * Gives each enemy a random look and animation phase; a kill throws its parent body away under
 * gravity.
 */
using UnityEngine;

public class Enemy : MonoBehaviour {
    public Sprite[] enemy_shapes;

    void Start() {
        GetComponent<Animator>().Play("Enemy_Idle", -1, Random.Range(0f, 1f));
        // The index runs from 0 to 2, so enemy_shapes needs at least three sprites.
        GetComponent<SpriteRenderer>().sprite = enemy_shapes[Mathf.FloorToInt(Random.Range(0f, 2.9f))];
    }

    public void KillEnemy() {
        gameObject.name = "dead";

        transform.parent.GetComponent<Rigidbody2D>().gravityScale = 1f;
        transform.parent.GetComponent<Rigidbody2D>().velocity = new Vector2(Random.Range(-2f, 2f), 3f);
        transform.parent.transform.Rotate(0f, 0f, Random.Range(-30, 30));

        AudioManager.instance.PlaySound("pop");
    }
}
