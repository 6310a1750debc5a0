/*
 * Serializable record of one question: its id, text, three answer strings and an asked flag.
 */
using UnityEngine;

[System.Serializable]
public class Question
{
    public int id;
   
    public string question;
    public string a1;
    public string a2;
    public string a3;
    public bool asked;
}
