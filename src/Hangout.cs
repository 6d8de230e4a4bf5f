/*
 * Holds a top and a side mesh filter for other code to use. The component switches itself off as
 * soon as it wakes.
 */
using UnityEngine;

public class Hangout : MonoBehaviour {
    public MeshFilter top;
    public MeshFilter side;
    
    void Awake(){
        enabled = false;
    }
}
