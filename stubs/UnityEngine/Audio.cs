// Stand-in for Unity (UnityEngine and UnityEngine.InputSystem): sound as a player would hear it,
// and the value that PlayerInput hands to an input message.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}

namespace UnityEngine.InputSystem
{
    public class InputValue
    {
        private readonly object value;

        public InputValue(object value)
        {
            this.value = value;
        }

        public T Get<T>() => (T)value;

        /// <summary>
        /// Pressed from half way down, Unity's default press point.
        /// </summary>
        public bool isPressed => Get<float>() >= 0.5f;
    }
}

// CatSphere's usings name these namespaces; they need only exist.
namespace UnityEngine.Serialization
{
    internal class Placeholder
    {
    }
}

namespace UnityEngine.UIElements
{
    internal class Placeholder
    {
    }
}
