using UnityEngine;
using ArabicSupport;

//This script uses ArabicSupport plugin to solve the 3d text problem (reverse problem)
//To use this script: first you need to import ArabicSupport plugin, the put this script in the 3d text gameObject

public class Fix3dTextCS : MonoBehaviour {
    public string text;
    public bool tashkeel = true;
    public bool hinduNumbers = true;
    /// <summary>
    /// The fix runs only once in Start, so later changes to text never reach the TextMesh.
    /// </summary>
    void Start() {
        gameObject.GetComponent<TextMesh>().text = ArabicFixer.Fix(text, tashkeel, hinduNumbers);
    }
    
    void Update() {
    }
}
