/*
 * A ScriptableObject asset holding a list of strings under one tag string.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewCommentPool", menuName = "ScriptableObjects/CommentPool", order = 1)]
public class CommentPool : ScriptableObject
{
    public List<string> pool;
    public string tag = "replace";
}
