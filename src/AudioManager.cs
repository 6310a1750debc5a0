/*
 * Plays music and sound effects as a persistent singleton, storing the sound and music switches in
 * PlayerPrefs and swapping the menu buttons' sprites to match. Awake keeps the first instance and
 * discards later copies; Start then reads the saved switches, which needs MenuManager.instance to
 * be set already. PlaySound and PlayVoice do nothing while sound is off, and PlayVoice records a
 * played voice in PlayerManager's clock_voice or in MissionsManager's flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour {
  public static AudioManager instance;

  public AudioClip jump, coin, hit, pop, lose, spring, magic, woosh, complete, btn, fall, question;
  public AudioClip[] voices_lose, voices_good, voices_progress, voices_missions;

  public bool sound, music;
  AudioSource audio_source;
  private int coins;

	// Use this for initialization
	void Start () {
    audio_source = GetComponent<AudioSource>();

    // Only a stored -1 means off, so a missing key, read as 0, leaves sound and music on at first
    // launch.
    if (PlayerPrefs.GetInt("sound") == -1)
    {
      sound = false;
      MenuManager.instance.btn_sound.gameObject.GetComponent<Image>().sprite = MenuManager.instance.sound_off;
    }
    else
    {
      sound = true;
      MenuManager.instance.btn_sound.gameObject.GetComponent<Image>().sprite = MenuManager.instance.sound_on;
    }

    if (PlayerPrefs.GetInt("music") == -1)
    {
      MenuManager.instance.btn_music.gameObject.GetComponent<Image>().sprite = MenuManager.instance.music_off;
      audio_source.Stop();
      music = false;
    }
    else
    {
      MenuManager.instance.btn_music.gameObject.GetComponent<Image>().sprite = MenuManager.instance.music_on;
      audio_source.Play();
      music = true;
    }
	}

  void Awake()
  {
    if (instance)
    {
      // DestroyImmediate removes a duplicate before its Start runs, so a second copy arriving with
      // a later scene neither replaces instance nor restarts the music.
      DestroyImmediate(gameObject);
    }
    else
    {
      DontDestroyOnLoad(gameObject);
      instance = this;
    }
  }

  public void ToggleSound()
  {
    if (sound)
    {
      PlayerPrefs.SetInt("sound", -1);
      MenuManager.instance.btn_sound.gameObject.GetComponent<Image>().sprite = MenuManager.instance.sound_off;
      sound = false;
    }
    else
    {
      PlayerPrefs.SetInt("sound", 1);
      MenuManager.instance.btn_sound.gameObject.GetComponent<Image>().sprite = MenuManager.instance.sound_on;
      sound = true;
    }
  }

  public void ToggleMusic()
  {
    if (music)
    {
      // The choice is saved at once, so the next launch's Start restores the same switch and
      // button sprite.
      PlayerPrefs.SetInt("music", -1);
      MenuManager.instance.btn_music.gameObject.GetComponent<Image>().sprite = MenuManager.instance.music_off;
      GetComponent<AudioSource>().Stop();
      music = false;
    }
    else
    {
      PlayerPrefs.SetInt("music", 1);
      MenuManager.instance.btn_music.gameObject.GetComponent<Image>().sprite = MenuManager.instance.music_on;
      GetComponent<AudioSource>().Play();
      music = true;
    }
  }

  public void PlaySound(string name)
  {
    if (sound)
    {
      if (name == "jump") audio_source.PlayOneShot(jump, 0.15f);
      if (name == "coin") audio_source.PlayOneShot(coin, 0.25f);
      // Treasure resets the shared counter and starts PlayTreasure, which plays a run of quieter
      // coin sounds instead of one clip.
      if (name == "treasure")
      {
        coins = 0;
        StartCoroutine(PlayTreasure());

      }
      if (name == "hit") audio_source.PlayOneShot(hit, 0.4f);
      if (name == "pop") audio_source.PlayOneShot(pop, 0.4f);
      if (name == "lose") audio_source.PlayOneShot(lose, 0.4f);
      if (name == "spring") audio_source.PlayOneShot(spring, 0.4f);
      if (name == "magic") audio_source.PlayOneShot(magic, 0.4f);
      if (name == "woosh") audio_source.PlayOneShot(woosh, 0.6f);
      if (name == "complete") audio_source.PlayOneShot(complete, 0.5f);
      if (name == "btn") audio_source.PlayOneShot(btn, 0.5f);
      if (name == "question") audio_source.PlayOneShot(question, 0.5f);
      if (name == "fall") audio_source.PlayOneShot(fall, 0.5f);
    }
  }

  public void PlayVoice(string type, bool playable)
  {
    if ((!playable) || (!sound)) return;

    // Random.Range(0, 100) returns 0 to 99, so a lose voice plays on 99 of 100 calls, a progress
    // voice on 94 of 100 when distance_alive exceeds 40, and a mission voice on 24 of 100.
    if (type == "lose" && (Random.Range(0, 100) > 0))
    {
      audio_source.PlayOneShot(voices_lose[Mathf.FloorToInt(Random.Range(0, voices_lose.Length - 0.1f))], 1f);
      PlayerManager.instance.clock_voice = PlayerManager.instance.clock;
    }

    if (type == "good")
    {
      audio_source.PlayOneShot(voices_good[Mathf.FloorToInt(Random.Range(0, voices_good.Length - 0.1f))], 1f);
      PlayerManager.instance.clock_voice = PlayerManager.instance.clock;
    }

    if (type == "progress" && (Random.Range(0, 100) > 5) && PlayerManager.instance.distance_alive > 40)
    {
      audio_source.PlayOneShot(voices_progress[Mathf.FloorToInt(Random.Range(0, voices_progress.Length - 0.1f))], 1f);
      PlayerManager.instance.clock_voice = PlayerManager.instance.clock;
      // A progress voice also moves distance_alive_start up to the current max_y_reached, the new
      // reference height in PlayerManager.
      PlayerManager.instance.distance_alive_start = GameManager.instance.max_y_reached;
    }

    if (type == "mission" && (Random.Range(0, 100) > 75) && !MissionsManager.instance.mission_voice_played)
    {
      
      audio_source.PlayOneShot(voices_missions[Mathf.FloorToInt(Random.Range(0, voices_missions.Length - 0.1f))], 1f);
      // Once set, mission_voice_played blocks any further mission voice for as long as it stays
      // true.
      MissionsManager.instance.mission_voice_played = true;
    }
  }

  /// <summary>
  /// Each pass waits 0.1 seconds, plays a coin and starts the next pass until coins reaches 10, so
  /// ten coin sounds span about one second.
  /// </summary>
  IEnumerator PlayTreasure()
  {
    yield return new WaitForSeconds(0.1f);

    if (coins < 10)
    {
      coins++;
      audio_source.PlayOneShot(coin, 0.3f);
      StartCoroutine(PlayTreasure());
    }
  }
}
