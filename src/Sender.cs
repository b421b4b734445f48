using UnityEngine;

/// <summary>
/// Has no behavior. duration is only an inspector field.
/// </summary>
public class Sender : MonoBehaviour
{
    public int duration;
    // Use this for initialization
    void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
        
	}

    void FixedUpdate()
    {
    }
}
