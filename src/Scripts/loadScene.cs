/*
 * Loads the scene named lvName whenever load is called.
 */
using UnityEngine;

public class loadScene : MonoBehaviour
{

    public string lvName;
    public void load()
    {
        Application.LoadLevel(lvName); //Load the level
    }
}
