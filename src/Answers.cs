/*
 * Hides the object named "right" and reports a wrong answer once it falls six units below the
 * screen while the question is unanswered.
 */
using UnityEngine;

public class Answers : MonoBehaviour {
  void Update() {
    if (transform.position.y < Camera.main.transform.position.y - GameManager.instance.worldScreenHeight / 2 - 6 && gameObject.name == "right" && !GameManager.instance.question_answered) {
      gameObject.SetActive(false);
      GameManager.instance.AnswerQuestion(false, PlayerManager.instance.transform.position);
    }
  }
}
