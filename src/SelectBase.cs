using UnityEngine;

/// <summary>
/// Makes clicks in the Scene view pick this object instead of its child meshes.
/// </summary>
[SelectionBase]
public class SelectBase : MonoBehaviour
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
