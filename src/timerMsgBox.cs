/*
 * Shows this object for lifeTime seconds: showUp resets the timer and activates it, and Update
 * deactivates it once the timer reaches lifeTime.
 */
using UnityEngine;

public class timerMsgBox : MonoBehaviour
{
    public float timer;
    public float lifeTime;
    void Update()
    {
        if (timer < lifeTime)
        {
            timer += Time.deltaTime;
            return;
        }

        timer = 0.0f;
        gameObject.SetActive(false);
    }

    public void showUp()
    {
        timer = 0.0f;
        gameObject.SetActive(true);
    }
}
