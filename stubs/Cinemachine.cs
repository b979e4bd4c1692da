// Stand-in for the Cinemachine camera library (namespace Cinemachine). Not Cinemachine: the virtual camera
// keeps its priority and lens, and an impulse source records the impulses it is asked for; nothing moves
// a real camera.
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
        int Priority { get; set; }
    }

    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        public int m_Priority = 10;
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10 };
        public string Name => name;
        public int Priority { get => m_Priority; set => m_Priority = value; }
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        // The stand-in's record of the impulses generated, as velocities.
        public readonly System.Collections.Generic.List<Vector3> impulses = new System.Collections.Generic.List<Vector3>();
        public void GenerateImpulse() => GenerateImpulse(Vector3.down);
        public void GenerateImpulse(Vector3 velocity) => impulses.Add(velocity);
    }
}
