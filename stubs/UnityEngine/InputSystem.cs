// Stand-in for Unity's Input System package (com.unity.inputsystem: UnityEngine.InputSystem and
// UnityEngine.InputSystem.UI): players, their devices and action maps, and the player manager's
// joining. No device is read: the host says which device pressed join.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
    }

    public class Keyboard : InputDevice
    {
    }

    public class Gamepad : InputDevice
    {
    }

    public sealed class InputActionMap
    {
        public InputActionMap(string name) => this.name = name;

        public string name { get; }
    }

    public class PlayerInput : MonoBehaviour
    {
        private static readonly List<PlayerInput> players = new List<PlayerInput>();

        public string defaultActionMap;

        /// <summary>The joined players, in join order.</summary>
        public static IReadOnlyList<PlayerInput> all => players;
        public InputDevice[] devices { get; internal set; } = new InputDevice[0];
        public InputActionMap currentActionMap { get; private set; }

        public void SwitchCurrentActionMap(string mapNameOrId) => currentActionMap = new InputActionMap(mapNameOrId);

        private void Awake()
        {
            players.Add(this);
            SwitchCurrentActionMap(defaultActionMap);
        }

        private void OnDestroy() => players.Remove(this);
    }

    public class PlayerInputManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        public int maxPlayerCount = -1;

        public bool joiningEnabled { get; private set; } = true;

        public void EnableJoining() => joiningEnabled = true;
        public void DisableJoining() => joiningEnabled = false;

        /// <summary>A device pressing join, as the "Join Players When Button Is Pressed" behaviour takes it:
        /// the prefab is instantiated and "OnPlayerJoined" sent to this object. Ignored while joining is off,
        /// when full, or when the device belongs to a player already.</summary>
        public PlayerInput PressJoin(InputDevice device)
        {
            if (!joiningEnabled || PlayerInput.all.Count == maxPlayerCount || PlayerInput.all.Any(p => p.devices.Contains(device))) return null;
            PlayerInput player = Instantiate(playerPrefab).GetComponent<PlayerInput>();
            player.devices = new[] { device };
            gameObject.SendMessage("OnPlayerJoined", player);
            return player;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}
