using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class CatTests
{
    private static T Add<T>(GameObject owner, params object[] fields) where T : Component, new()
    {
        var component = owner.AddComponent<T>();
        for (var i = 0; i < fields.Length; i += 2)
        {
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        }
        return component;
    }

    [Fact]
    public void MeowPlaysAClipAddsACommentAndPoints()
    {
        Host.Clear();
        var pool = ScriptableObject.CreateInstance<CommentPool>();
        pool.tag = "meow";
        pool.pool = new List<string> { "So cute!", "Again!" };
        var controller = Add<GameController>(new GameObject("GameController"), "commentPools", new List<CommentPool> { pool });
        var cat = new GameObject("Cat");
        var voice = cat.AddComponent<AudioSource>();
        var clips = new List<AudioClip> { new AudioClip { name = "meow1" }, new AudioClip { name = "meow2" } };
        var meowing = Add<CatMeowing>(cat, "commentsTag", "meow", "soundRandomizer", Add<SoundRandomizer>(cat, "clips", clips, "audioSource", voice));
        var input = cat.AddComponent<CatInput>();
        Host.Frame(1f / 60f);

        input.SendMessage("OnMeowInput", new InputValue(1f), SendMessageOptions.DontRequireReceiver);

        Assert.Contains(Assert.Single(controller.comments), pool.pool);
        Assert.True(voice.isPlaying);
        Assert.Contains(voice.clip, clips);
        Assert.Equal(meowing.pointsForMeowing, controller.points);
    }
}
