using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The scene's controller, reached through main_controller: it keeps the points and the comment
/// feed that the cats' actions fill.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController main_controller;

    [SerializeField] private List<CommentPool> commentPools;

    [NonSerialized] public int points;
    [NonSerialized] public List<string> comments = new List<string>();

    private void Awake()
    {
        main_controller = this;
    }

    /// <summary>
    /// Adds a random line of the first pool whose tag matches to the feed.
    /// </summary>
    public void pushTag(string tag)
    {
        var commentPool = commentPools.Find(p => p.tag == tag);
        if (commentPool != null)
        {
            comments.Add(commentPool.pool[Random.Range(0, commentPool.pool.Count)]);
        }
    }

    public void AddPoints(int points)
    {
        this.points += points;
    }
}
