// Stand-in for the Unity engine's 2D physics, rendering and audio components (UnityEngine.Physics2D,
// UnityEngine.CoreModule, UnityEngine.AudioModule). Nothing is detected, drawn or heard: the frame loop
// moves simulated bodies by their velocity and the host hands in contacts.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool simulated = true;
        public float mass = 1;

        /// <summary>A continuous force over one physics step; a body that isn't simulated takes none.</summary>
        public void AddForce(Vector2 force)
        {
            if (simulated) velocity = velocity + force * (Time.fixedDeltaTime / mass);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public sealed class Collision2D
    {
        /// <summary>A contact as the host delivers it, with the other body's object.</summary>
        public Collision2D(GameObject gameObject) => this.gameObject = gameObject;

        public GameObject gameObject { get; }
    }

    public sealed class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1);
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }
}
