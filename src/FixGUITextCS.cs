using UnityEngine;
using ArabicSupport;

//This script uses ArabicSupport plugin to solve the GUI Text problem (reverse problem)
public class FixGUITextCS : MonoBehaviour {
    public string text;
    public bool tashkeel = true;
    public bool hinduNumbers = true;
    // Use this for initialization
    void Start () {
        // Runs only once at Start; changing text afterwards leaves the GUIText unchanged.
        gameObject.GetComponent<GUIText>().text = ArabicFixer.Fix(text,tashkeel,hinduNumbers);
    }
	
	// Update is called once per frame
	void Update () {	
	}
}
