/*
 * A stage asset holding only its ID.
 */
using UnityEngine;

public class Stage : ScriptableObject
{
    public int ID;
}
