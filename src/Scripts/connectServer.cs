using Mirror;
using UnityEngine;

public class connectServer : MonoBehaviour
{
	public NetworkManager networkManager;
	public string serverip;
	public int port;

	// Start is called before the first frame update
	void Start()
	{
		networkManager.networkAddress = serverip;
		networkManager.StartClient();
	}
}
