/*
 * A title asset holding only its ID.
 */
using UnityEngine;

public class Title : ScriptableObject
{
    public int ID;
}
