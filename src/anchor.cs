using UnityEngine;

/// <summary>
/// Attached to the planted anchor object.
/// </summary>
public class anchor : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
