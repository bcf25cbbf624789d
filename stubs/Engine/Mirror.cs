// Stand-in for Mirror, written from what the scripts in src/ call: Mirror's host mode in one process. The game
// server and the clients of the devices that the host runs share every object: [Command], [ClientRpc], [Server] and
// [TargetRpc] methods run as plain calls on it, and SyncVars are plain fields.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public class SyncVarAttribute : Attribute { }
    public class CommandAttribute : Attribute { }
    public class ClientRpcAttribute : Attribute { }
    public class TargetRpcAttribute : Attribute { }
    public class ServerAttribute : Attribute { }

    public class NetworkConnection
    {
        public int connectionId;
        internal GameObject player;
    }

    public class NetworkConnectionToClient : NetworkConnection { }

    public static class NetworkClient
    {
        // The connection of the device in front; the host sets it when it switches device.
        public static NetworkConnection connection;
    }

    public static class NetworkServer
    {
        public static bool active;
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new();

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            foreach (var b in obj.components.OfType<NetworkBehaviour>())
            {
                b.connectionToClient = ownerConnection;
                if (active)
                    b.OnStartServer();
            }
        }

        public static void Destroy(GameObject obj) => UnityEngine.Object.Destroy(obj);
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] public NetworkConnectionToClient connectionToClient;
        public bool isServer => NetworkServer.active;
        public bool isLocalPlayer => NetworkClient.connection != null && ReferenceEquals(NetworkClient.connection.player, gameObject);
        public virtual void OnStartServer() { }
    }

    public class NetworkManager : MonoBehaviour
    {
        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        [NonSerialized] NetworkConnectionToClient connection;
        static int lastConnectionId;

        // Starts the server and the scene's networked objects.
        public void StartServer()
        {
            NetworkServer.active = true;
            foreach (var b in FindObjectsOfType<NetworkBehaviour>())
                b.OnStartServer();
        }

        public void StartClient()
        {
            Debug.Log("Connecting to " + networkAddress);
            if (!NetworkServer.active)
            {
                Debug.LogError("No server answers at " + networkAddress);
                return;
            }
            connection = new NetworkConnectionToClient { connectionId = ++lastConnectionId };
            NetworkServer.connections[connection.connectionId] = connection;
            NetworkClient.connection = connection;
            connection.player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.Spawn(connection.player, connection);
        }

        public void StopClient()
        {
            NetworkServer.connections.Remove(connection.connectionId);
            if (NetworkClient.connection == connection)
                NetworkClient.connection = null;
            Destroy(connection.player);
        }
    }
}
