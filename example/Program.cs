// Does the host's part that Unity plays in the game: builds the scene, reads one typed action a
// line, hands it to the cats as PlayerInput would, runs half a second of frames and prints what a
// player would see.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

var scene = new Scene();
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length > 0)
    {
        var message = "On" + char.ToUpperInvariant(words[0][0]) + words[0].Substring(1).ToLowerInvariant() + "Input";
        if (typeof(CatInput).GetMethod(message) == null)
        {
            Console.WriteLine($"unknown action: {words[0]}");
            continue;
        }
        var numbers = words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
        scene.Send(message, numbers.Length == 2 ? new Vector2(numbers[0], numbers[1]) : numbers.FirstOrDefault());
    }
    scene.Run(0.5f);
    var sphereCat = scene.sphere.GetComponent<CatSphere>();
    var bitten = scene.head.GetComponent<FixedJoint>();
    var playing = scene.sphere.GetComponentsInChildren<AudioSource>().Concat(scene.walker.GetComponentsInChildren<AudioSource>()).Where(s => s.isPlaying);
    Console.WriteLine($"kitten at {scene.kitten.transform.position} facing {scene.kitten.transform.forward}");
    Console.WriteLine($"sphere cat at {scene.sphere.transform.position} facing {scene.sphere.transform.forward}, body at {scene.body.transform.position}, jumping: {sphereCat.isJumping}");
    Console.WriteLine($"biter holds: {(bitten == null ? "nothing" : bitten.connectedBody.gameObject.name)}");
    Console.WriteLine($"walker at {scene.walker.transform.position} facing {scene.walker.transform.forward}");
    Console.WriteLine($"playing: {string.Join(", ", playing.Select(s => $"{s.clip.name} ({s.gameObject.name})"))}");
    Console.WriteLine($"points: {scene.gameController.points}, newest comment: {scene.gameController.comments.LastOrDefault() ?? "none"}");
}
