/*
 * Tags a GameObject with an integer id, set either through Init or in the inspector.
 */
using UnityEngine;
public class PoolObject : MonoBehaviour
{
    public int id;
    public void Init(int id)
    {
        this.id = id;
    }
}
