/*
 * Meow plays a random sound, pushes commentsTag to the game controller and awards pointsForMeowing
 * points.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CatMeowing : MonoBehaviour
{
    public int pointsForMeowing = 5;
    public SoundRandomizer soundRandomizer;
    public string commentsTag;

    public void Meow()
    {
        soundRandomizer.Play();
        GameController.main_controller.pushTag(commentsTag);
        GameController.main_controller.AddPoints(pointsForMeowing);
    }
}
