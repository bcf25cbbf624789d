/*
 * Holds Inspector-assigned references to the scene's HUD elements and relays the shoot button's
 * press and release to the player in p.
 */
using UnityEngine;
using UnityEngine.UI;

public class playerSceneData : MonoBehaviour
{
    public player p;
    public GameObject gameOverUI;

    public Transform targetIndicator;
    /// <summary>
    /// These popups are timerMsgBox objects, which showUp activates and which hide themselves after
    /// lifeTime seconds.
    /// </summary>
    public timerMsgBox savePointPopup;
    public timerMsgBox saveNoPointsPopup;
    public timerMsgBox deathMsg;
    public UnityEngine.UI.Image hurtFxBackground;

    [Header("Player box")]
    public Text healthTxt;
    public Text playernameTxt;
    public Text balanceTxt;
    public Text tempBalanceTxt;
    public Text asteroidTxt;
    public Text playerTxt;
    public RectTransform healthBar;
    public Text deathText;

    [Header("Enemy box")]
    public GameObject enemyBox;
    public RectTransform enemyHealthBar;
    public Text enemyPlayerDestroyedTxt;
    public Text enemyAsteroidDestroyedTxt;
    public Text enemynameTxt;

    [Header("Asteroid box")]
    public GameObject asteroidBox;
    public RectTransform asteroidHealthBar;
    public Text rewardTxt;

    /// <summary>
    /// Forwards the press to p; p must be assigned before the button fires, or the call throws.
    /// </summary>
    public void onShootBtnDown()
    {
        p.shootBtnDown();
    }

    public void onShootBtnUp()
    {
        p.shootBtnUp();
    }
}
