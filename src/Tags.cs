/*
 * Component holding a single public collideable flag per object.
 */
using UnityEngine;

public class Tags : MonoBehaviour
{
    public bool collideable;
}
