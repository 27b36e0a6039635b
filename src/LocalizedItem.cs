/*
 * Serializable record that pairs an integer id with its LocalizedString text.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalizedItem
{
    public int id;
    public LocalizedString text;
}
